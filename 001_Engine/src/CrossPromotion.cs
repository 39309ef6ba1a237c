using System.Collections.Generic;

namespace Engine
{
    public class CrossPromotion
    {
        public CrossPromotion() { }

        public string ID { get; set; }
        public string Placement { get; set; }
        public string ImageURL { get; set; }
        public string LinkURL { get; set; }
        public int ClickLimit { get; set; }         // How many times can it be clicked (0 for unlimited times)
        public int Priority { get; set; }           // At the same weight, which CPROMO takes precedence
        public float Weight { get; set; }           // How likely will this CPROMO be displayed compared to other CPROMO
        public int TimeLimit { get; set; }          // (in seconds) How long will it display before the next CPROMO is shown
        public string GameCode { get; set; }        // What game code is added the when the CPROMO is clicked (-1 for your game)
        public List<string> Filters { get; set; }
        public List<string> Experiments { get; set; }
    }
}

/*
 * Describes a promotion as an ID, the user bucket numbers it includes, view and click limits, and
 * a list of entries that each pair a link, an image and a game code. Both classes are plain
 * property bags, and their lists stay null until assigned.
 */
using System.Collections.Generic;

namespace Engine
{
    public class MultiPromo
    {
        public MultiPromo()
        {
        }

        public string PromoID { get; set; }

        public List<int> IncludedUserBuckets { get; set; }

        public int ViewLimit { get; set; }

        public int ClickLimit { get; set; }

        public List<MultiPromoEntry> Entries { get; set; }
    }

    public class MultiPromoEntry
    {
        public MultiPromoEntry()
        {
        }

        public string EntryID { get; set; }

        public string LinkURL { get; set; }

        public string ImageURL { get; set; }

        public string GameCode { get; set; }
    }
}

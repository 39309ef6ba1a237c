/*
 * Extends Resource with a single Graphic string, stored and returned as given and null until
 * assigned.
 */
namespace Engine
{
    public class GraphicAndResource : Resource
    {
        private string _graphic;

        public GraphicAndResource()
        {
        }

        public string Graphic
        {
            get => _graphic;

            set => _graphic = value;
        }
    }
}

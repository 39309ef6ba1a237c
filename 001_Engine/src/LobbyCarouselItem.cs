/*
 * Plain settable record pairing a CarouselType with an Experiment string and an integer Variant.
 * Experiment is null and Variant is 0 until assigned, and nothing here checks them.
 */
namespace Engine
{
    public class LobbyCarouselItem
    {
        private CarouselType _carouselType;
        private string _experiment;
        private int _variant;

        public LobbyCarouselItem()
        {
        }

        public CarouselType CarouselType
        {
            get => _carouselType;

            set => _carouselType = value;
        }

        public string Experiment
        {
            get => _experiment;

            set => _experiment = value;
        }

        public int Variant
        {
            get => _variant;

            set => _variant = value;
        }
    }
}

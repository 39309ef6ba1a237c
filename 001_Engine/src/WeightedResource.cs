/*
 * A Resource that also carries a double weight, with no logic of its own.
 */
namespace Engine
{
    public class WeightedResource : Resource
    {

        private double _weight;

        public double Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }
    }
}

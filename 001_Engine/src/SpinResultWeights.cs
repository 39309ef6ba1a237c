/*
 * Up, neutral and down weights for one result type; nothing here normalizes them.
 */
namespace Engine
{
    public class SpinResultWeights
    {
        public ResultType Type;
        public float UpWeight;
        public float NeutralWeight;
        public float DownWeight;
        public SpinResultWeights()
        {
        }
    }
}

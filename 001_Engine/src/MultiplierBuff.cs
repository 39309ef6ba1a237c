/*
 * A ResourceInflowBuff that adds one stored double, ResourceMultiplier, and has no logic of its
 * own.
 */
namespace Engine
{
    public class MultiplierBuff : ResourceInflowBuff
    {
        public MultiplierBuff()
        {
        }

        public double ResourceMultiplier { get; set; }
    }
}

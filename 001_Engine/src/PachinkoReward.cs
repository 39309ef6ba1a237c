/*
 * A scaled reward paired with the multiplier reported with it.
 */
namespace Engine
{
    public class PachinkoReward
    {
        public Resource Reward;
        public int RewardMultiplied;
    }
}

/*
 * Pairs a wheel reward type with a chance value, and accepts a maximum spin count through a
 * write-only property.
 */
namespace Engine.Config
{
	public class WheelReward
	{
        WheelRewardType _type;
        double _chance;
        int _maxSpins;

        public WheelReward() { }

        public WheelRewardType RewardType { get { return _type; } set { _type = value; } }
        public double Chance { get { return _chance; } set { _chance = value; } }
        public int MaxSpins { set { _maxSpins = value; } }
	}
}

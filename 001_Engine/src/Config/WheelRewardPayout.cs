/*
 * Holds payout data for one level: a level number, a level-up spin reward, and a map from wheel
 * reward types to double payout values.
 */
using System.Collections.Generic;

namespace Engine.Config
{
	public class WheelRewardPayout
	{
        int _level;
        double _spinReward;
        Dictionary<WheelRewardType, double> _rewardMap;

        public WheelRewardPayout() { }

        public int Level { get { return _level; } set { _level = value; } }
        public double LevelUpSpinReward { get { return _spinReward; } set { _spinReward = value; } }
        public Dictionary<WheelRewardType, double> RewardMap { get { return _rewardMap; } set { _rewardMap = value; } }
	}
}

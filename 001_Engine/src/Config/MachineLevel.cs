/*
 * Per-level progression data for a machine: a level number plus four double arrays for required
 * XP, level-up credit rewards, level-up spin rewards and daily bonus credit rewards.
 */
namespace Engine.Config
{
	public class MachineLevel
	{
        int _level;
        /// <summary>
        /// The arrays start null and are stored by reference, and nothing in this class ties their
        /// lengths together.
        /// </summary>
        double[] _requiredXP;
        double[] _levelUpCreditReward;
        double[] _levelUpSpinReward;
        double[] _dailyBonusCreditReward;

        public MachineLevel() { }

        public int Level { get { return _level; } set { _level = value; } }
        public double[] RequiredXP { get { return _requiredXP; } set { _requiredXP = value; } }
        public double[] LevelUpCreditReward { get { return _levelUpCreditReward; } set { _levelUpCreditReward = value; } }
        public double[] LevelUpSpinReward { get { return _levelUpSpinReward; } set { _levelUpSpinReward = value; } }
        public double[] DailyBonusCreditReward { get { return _dailyBonusCreditReward; } set { _dailyBonusCreditReward = value; } }

	}
}

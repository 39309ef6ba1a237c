/*
 * Holds everything a single spin produced: where the reels stopped, how far they moved, the
 * winnings, experience earned, any machine level-up, anticipation results and completed
 * achievements. Only Winnings is created by the constructor. Every other list or object stays null
 * until it is assigned, so readers must check those before use. Spin.AllWinnings iterates Winnings
 * directly, which is why that list starts empty rather than null.
 */
namespace Engine
{
    public class SpinResult
    {
        private System.Collections.Generic.List<int> finalPositionsField;
        private System.Collections.Generic.List<int> positionShiftsField;
        private System.Collections.Generic.List<Winning> winningsField;
        /// <summary>
        /// Experience earned by this spin, held as a double so fractional amounts are kept.
        /// </summary>
        private double spinExpField;
        private MachineLevelUp machineLevelUpField;
        private AnticipationResults anticipationResultsField;
        /// <summary>
        /// Achievements completed by this spin. Unlike Winnings, this list is null until set.
        /// </summary>
        private System.Collections.Generic.List<Engine.Config.Achievement> completedAchievementsField;
        /// <summary>
        /// Group rewards unlocked by this spin, also null until set.
        /// </summary>
        private System.Collections.Generic.List<Engine.Config.AchievementGroupReward> completedGroupAchievementsField;
        /// <summary>
        /// Starts Winnings empty so a spin with no wins can still be iterated without a null check.
        /// </summary>
        public SpinResult()
        {
            this.Winnings = new System.Collections.Generic.List<Winning>();
        }
        public System.Collections.Generic.List<int> FinalPositions
        {
            get
            {
                return this.finalPositionsField;
            }
            set
            {
                this.finalPositionsField = value;
            }
        }
        public System.Collections.Generic.List<int> PositionShifts
        {
            get
            {
                return this.positionShiftsField;
            }
            set
            {
                this.positionShiftsField = value;
            }
        }
        public System.Collections.Generic.List<Winning> Winnings
        {
            get
            {
                return this.winningsField;
            }
            set
            {
                this.winningsField = value;
            }
        }
        public double SpinExp
        {
            get
            {
                return this.spinExpField;
            }
            set
            {
                this.spinExpField = value;
            }
        }
        public MachineLevelUp MachineLevelUp
        {
            get
            {
                return this.machineLevelUpField;
            }
            set
            {
                this.machineLevelUpField = value;
            }
        }
        public AnticipationResults AnticipationResults
        {
            get
            {
                return this.anticipationResultsField;
            }
            set
            {
                this.anticipationResultsField = value;
            }
        }
        public System.Collections.Generic.List<Engine.Config.Achievement> CompletedAchievements
        {
            get
            {
                return this.completedAchievementsField;
            }
            set
            {
                this.completedAchievementsField = value;
            }
        }
        public System.Collections.Generic.List<Engine.Config.AchievementGroupReward> CompletedGroupAchievements
        {
            get
            {
                return this.completedGroupAchievementsField;
            }
            set
            {
                this.completedGroupAchievementsField = value;
            }
        }
    }
}

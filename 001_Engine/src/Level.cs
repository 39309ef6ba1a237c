/*
 * Holds one level's tuning values as plain settable properties with no logic. LevelNum is an int,
 * DialogType is a string, and every other value is a double. Each value starts at 0, or null for
 * DialogType, until assigned. No setter validates its input or relates one value to another, so
 * any consistency between them has to come from whoever fills the object.
 */
namespace Engine
{
    public class Level
    {
        /// <summary>
        /// Only LevelNum is integral; RequiredExp and the grants are doubles, so fractional amounts
        /// are kept as given.
        /// </summary>
        private int _levelNum;
        private double _requiredExp;
        private double _expSpinMultiplier;

        private double _creditGrant;
        private double _winPointsGrant;

        private double _dailyBonus;
        /// <summary>
        /// A free string that is null until set; nothing here limits it to known dialog kinds.
        /// </summary>
        private string _dialogType;

        /// <summary>
        /// LevelLuckFactor and LevelLuckFactor1 are separate, unrelated fields; setting one never
        /// changes the other.
        /// </summary>
        private double _levelLuckFactor;
        private double _levelLuckFactor1;

        /// <summary>
        /// The three low-balance thresholds are separate fields, not an array. Nothing here keeps
        /// them in ascending order or checks them against each other.
        /// </summary>
        private double _lowBalanceThreshold0;
        private double _lowBalanceThreshold1;
        private double _lowBalanceThreshold2;

        private double _winPointsOnCollect;

        /// <summary>
        /// The small, medium and large quest rewards are stored independently, with no check that
        /// they increase in that order.
        /// </summary>
        private double _questSmallReward;
        private double _questMediumReward;
        private double _questLargeReward;

        /// <summary>
        /// The four experience multipliers, numbered 0 to 3, are separate fields with nothing that
        /// indexes them, so adding another means a new field and property.
        /// </summary>
        private double _expMultiplier0;
        private double _expMultiplier1;
        private double _expMultiplier2;
        private double _expMultiplier3;

        /// <summary>
        /// LowerBand, UpperBand and UpperBandOuter are stored exactly as given, with no check that
        /// lower is at most upper or that upper is at most outer.
        /// </summary>
        private double _lowerBand;
        private double _upperBand;
        private double _upperBandOuter;

        public Level()
        {
        }

        public int LevelNum
        {
            get => _levelNum;

            set => _levelNum = value;
        }

        public double RequiredExp
        {
            get => _requiredExp;

            set => _requiredExp = value;
        }

        public double ExpSpinMultiplier
        {
            get => _expSpinMultiplier;

            set => _expSpinMultiplier = value;
        }

        public double CreditGrant
        {
            get => _creditGrant;

            set => _creditGrant = value;
        }

        public double WinPointsGrant
        {
            get => _winPointsGrant;

            set => _winPointsGrant = value;
        }

        public double DailyBonus
        {
            get => _dailyBonus;

            set => _dailyBonus = value;
        }

        public string DialogType
        {
            get => _dialogType;

            set => _dialogType = value;
        }

        public double LevelLuckFactor {
            get => _levelLuckFactor;

            set => _levelLuckFactor = value;
        }

        public double LevelLuckFactor1
        {
            get => _levelLuckFactor1;

            set => _levelLuckFactor1 = value;
        }

        public double LowBalanceThreshold0
        {
            get => _lowBalanceThreshold0;

            set => _lowBalanceThreshold0 = value;
        }

        public double LowBalanceThreshold1
        {
            get => _lowBalanceThreshold1;

            set => _lowBalanceThreshold1 = value;
        }

        public double LowBalanceThreshold2
        {
            get => _lowBalanceThreshold2;

            set => _lowBalanceThreshold2 = value;
        }

        public double WinPointsOnCollect
        {
            get => _winPointsOnCollect;

            set => _winPointsOnCollect = value;
        }

        public double QuestSmallReward
        {
            get => _questSmallReward;

            set => _questSmallReward = value;         
        }

        public double QuestMediumReward
        {
            get => _questMediumReward;

            set => _questMediumReward = value;            
        }


        public double QuestLargeReward
        {
            get => _questLargeReward;

            set => _questLargeReward = value;
        }

        public double ExpMultiplier0
        {
            get => _expMultiplier0;

            set => _expMultiplier0 = value;
        }

        public double ExpMultiplier1
        {
            get => _expMultiplier1;

            set => _expMultiplier1 = value;
        }

        public double ExpMultiplier2
        {
            get => _expMultiplier2;

            set => _expMultiplier2 = value;
        }

        public double ExpMultiplier3
        {
            get => _expMultiplier3;

            set => _expMultiplier3 = value;
        }

        public double LowerBand
        {
            get => _lowerBand;

            set => _lowerBand = value;
        }

        public double UpperBand
        {
            get => _upperBand;

            set => _upperBand = value;
        }

        public double UpperBandOuter
        {
            get => _upperBandOuter;

            set => _upperBandOuter = value;
        }
    }
}

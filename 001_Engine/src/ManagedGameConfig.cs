/*
 * Holds a flat set of managed-game settings as plain auto-properties with no logic or checks:
 * three starting-bet strings, a config version, and double-valued thresholds, increments, band
 * values, grace days and start values. Nothing here reads, derives or validates any value, so an
 * unset string stays null and an unset number stays 0 until a caller assigns it.
 */
namespace Engine
{
    public class ManagedGameConfig
    {
        public ManagedGameConfig()
        {
        }

        public string StartingBet { get; set; }

        public string StartingBet1 { get; set; }

        public string StartingBet0 { get; set; }

        public double LFBM0 { get; set; }

        public double LFBA0 { get; set; }

        public double LFBM1 { get; set; }

        public double LFBA1 { get; set; }

        /// <summary>
        /// ConfigVersion is the only int here; every other numeric setting is a double, so
        /// fractional values such as part-days in ManagedGraceDays are stored exactly as given.
        /// </summary>
        public int ConfigVersion { get; set; }

        public double ManagedAnyWinThreshold { get; set; }

        public double ManagedBigWinThreshold { get; set; }

        public double ManagedBonusThreshold { get; set; }

        public double ManagedFreeSpinThreshold { get; set; }

        public double ManagedDownIncrement { get; set; }

        public double ManagedNeutralIncrement { get; set; }

        public double ManagedUpIncrement { get; set; }

        public double ManagedGraceDays { get; set; }

        public double ManagedUpperBandThreshold { get; set; }

        public double ManagedLowerBandThreshold { get; set; }

        public double ManagedUpperBandDailyBump { get; set; }

        public double ManagedUpperBandDailyBumpTime { get; set; }

        public double ManagedEpicWinStartValue { get; set; }

        public double ManagedBonusStartValue { get; set; }

        public double ManagedFreeSpinStartValue { get; set; }
    }
}

/*
 * Holds settings for a progressive jackpot: an Id, a minimum bet, and for each of three tiers
 * (Mini, Major and Grand) a cap, a reset delay and a reset standard deviation. Every property is a
 * plain get/set over a private field with no checks, so zero or negative values are stored as
 * given. Unset values read as 0, or null for Id. The three cap-time constants are shared by all
 * instances and grow from the Mini tier to the Grand tier. Nothing in this class links those
 * constants to the per-instance caps.
 */
namespace Engine
{
    public class ProgressiveJackpotConfig
    {
        /// <summary>
        /// These constants are doubles while all the per-tier values are longs, so code that
        /// combines them mixes the two types.
        /// </summary>
        public const double MiniJackpotCapTime = 3600;           // 1 hour
        public const double MajorJackpotCapTime = 86400;         // 24 hours
        public const double GrandJackpotCapTime = 604800;        // 7 days

        public ProgressiveJackpotConfig()
        {
        }

        string id;
        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// MinBet is a long, so a fractional bet cannot be stored here.
        /// </summary>
        long minBet;
        public long MinBet
        {
            get
            {
                return this.minBet;
            }
            set
            {
                this.minBet = value;
            }
        }

        /// <summary>
        /// Each tier repeats the same three values (cap, reset delay and reset standard deviation),
        /// so adding a tier means adding three more field-and-property pairs in the same pattern.
        /// </summary>
        long miniJackpotCap;
        public long MiniJackpotCap
        {
            get
            {
                return this.miniJackpotCap;
            }
            set
            {
                this.miniJackpotCap = value;
            }
        }

        long miniResetDelay;
        public long MiniResetDelay
        {
            get
            {
                return this.miniResetDelay;
            }
            set
            {
                this.miniResetDelay = value;
            }
        }

        long miniResetStandardDeviation;
        public long MiniResetStandardDeviation
        {
            get
            {
                return this.miniResetStandardDeviation;
            }
            set
            {
                this.miniResetStandardDeviation = value;
            }
        }

        long majorJackpotCap;
        public long MajorJackpotCap
        {
            get
            {
                return this.majorJackpotCap;
            }
            set
            {
                this.majorJackpotCap = value;
            }
        }

        long majorResetDelay;
        public long MajorResetDelay
        {
            get
            {
                return this.majorResetDelay;
            }
            set
            {
                this.majorResetDelay = value;
            }
        }

        long majorResetStandardDeviation;
        public long MajorResetStandardDeviation
        {
            get
            {
                return this.majorResetStandardDeviation;
            }
            set
            {
                this.majorResetStandardDeviation = value;
            }
        }

        long grandJackpotCap;
        public long GrandJackpotCap
        {
            get
            {
                return this.grandJackpotCap;
            }
            set
            {
                this.grandJackpotCap = value;
            }
        }

        long grandResetDelay;
        public long GrandResetDelay
        {
            get
            {
                return this.grandResetDelay;
            }
            set
            {
                this.grandResetDelay = value;
            }
        }

        long grandResetStandardDeviation;
        public long GrandResetStandardDeviation
        {
            get
            {
                return this.grandResetStandardDeviation;
            }
            set
            {
                this.grandResetStandardDeviation = value;
            }
        }
    }
}

/*
 * Keeps one player's running statistics: install and play dates, purchase history, spin and bet
 * counts, high-roller progress, session flags, and per-source totals. Those totals cover credits
 * in and out, wheel-spin winnings and VIP points. The four Track methods share one pattern: create
 * the source key at zero on first sight, then add the amount, so callers never need to seed a
 * dictionary. The constructor makes every dictionary non-null. It starts SessionDataFlushed true
 * and HasSpunOnceThisSession false.
 */
namespace Engine
{
    public class Stats
    {
        /// <summary>
        /// Nullable dates use null to mean no recorded value; the constructor sets this explicitly
        /// for install, last played and last purchase.
        /// </summary>
        private System.Nullable<System.DateTime> installDateField;
        private bool payerStatusField;
        private System.Nullable<System.DateTime> lastPlayedField;
        private System.Nullable<System.DateTime> lastPlayedDayField;
        /// <summary>
        /// Running money totals, held as doubles so fractional prices accumulate.
        /// </summary>
        private double sumPurchasesField;
        private System.Nullable<System.DateTime> lastPurchaseField;
        private double firstPurchasePriceField;
        /// <summary>
        /// Counters start at zero and nothing in this class increments them. Whatever records
        /// purchases, spins and bets must keep these counters in step with the sums.
        /// </summary>
        private int totalTransactionsField;
        /// <summary>
        /// Nullable so that a real value of 0 stays distinct from having no value.
        /// </summary>
        private System.Nullable<int> firstPurchaseLevelField;
        private System.Nullable<int> firstPurchaseTenureField;
        private System.Nullable<System.DateTime> lastPossibleSessionEndField;
        private int spinCountField;
        private double sumBetsField;
        private int betCountField;
        /// <summary>
        /// Credits gained per source name; TrackInflow creates keys on demand.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, double> creditInflowField;
        /// <summary>
        /// Credits spent per source name, summed separately rather than netted against inflow.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, double> creditOutflowField;
        private int wheelSpinCountField;
        private System.Collections.Generic.Dictionary<string, double> wheelSpinInflowField;
        /// <summary>
        /// VIP points gained per source name, kept apart from credits.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, double> vIPPointInflowField;
        /// <summary>
        /// Session flags with no logic here beyond their starting values in the constructor.
        /// </summary>
        private bool hasSpunOnceThisSessionField;
        private bool sessionDataFlushedField;
        /// <summary>
        /// High-roller progress: a lifetime spin total, spins within the current tier, and when
        /// that tier began. This class never resets or advances them.
        /// </summary>
        private int highRollerTotalSpinsField;
        private int highRollerTierSpinsField;
        private System.Nullable<System.DateTime> highRollerTierStartDateField;
        /// <summary>
        /// Sets counters and sums to zero and creates empty dictionaries so the Track methods can
        /// index them at once. Assigning new Nullable&lt;DateTime&gt;() stores null, the same as
        /// the field default. LastPlayedDay, LastPossibleSessionEnd, FirstPurchaseLevel,
        /// FirstPurchaseTenure and the high-roller fields keep their defaults of null or zero.
        /// </summary>
        public Stats()
        {
            this.LastPlayed = new System.Nullable<System.DateTime>();
            this.InstallDate = new System.Nullable<System.DateTime>();
            this.LastPurchase = new System.Nullable<System.DateTime>();
            this.PayerStatus = false;
            this.WheelSpinCount = 0;
            // Chained assignment runs right to left: TotalTransactions gets 0, then SpinCount,
            // then BetCount receive that same value.
            this.BetCount = this.SpinCount = this.TotalTransactions = 0;
            // Same chaining for the three double totals, all ending at 0.
            this.SumBets = this.FirstPurchasePrice = this.SumPurchases = 0;
            this.CreditInflow = new System.Collections.Generic.Dictionary<string, double>();
            this.CreditOutflow = new System.Collections.Generic.Dictionary<string, double>();
            this.WheelSpinInflow = new System.Collections.Generic.Dictionary<string, double>();
            this.VIPPointInflow = new System.Collections.Generic.Dictionary<string, double>();
            this.HasSpunOnceThisSession = false;
            // Starts true while HasSpunOnceThisSession starts false, so a fresh object begins with
            // its session data marked as flushed.
            this.SessionDataFlushed = true;
        }
        public System.Nullable<System.DateTime> InstallDate
        {
            get
            {
                return this.installDateField;
            }
            set
            {
                this.installDateField = value;
            }
        }
        public bool PayerStatus
        {
            get
            {
                return this.payerStatusField;
            }
            set
            {
                this.payerStatusField = value;
            }
        }
        public System.Nullable<System.DateTime> LastPlayed
        {
            get
            {
                return this.lastPlayedField;
            }
            set
            {
                this.lastPlayedField = value;
            }
        }
        public System.Nullable<System.DateTime> LastPlayedDay
        {
            get
            {
                return this.lastPlayedDayField;
            }
            set
            {
                this.lastPlayedDayField = value;
            }
        }
        public double SumPurchases
        {
            get
            {
                return this.sumPurchasesField;
            }
            set
            {
                this.sumPurchasesField = value;
            }
        }
        public System.Nullable<System.DateTime> LastPurchase
        {
            get
            {
                return this.lastPurchaseField;
            }
            set
            {
                this.lastPurchaseField = value;
            }
        }
        public double FirstPurchasePrice
        {
            get
            {
                return this.firstPurchasePriceField;
            }
            set
            {
                this.firstPurchasePriceField = value;
            }
        }
        public int TotalTransactions
        {
            get
            {
                return this.totalTransactionsField;
            }
            set
            {
                this.totalTransactionsField = value;
            }
        }
        public System.Nullable<int> FirstPurchaseLevel
        {
            get
            {
                return this.firstPurchaseLevelField;
            }
            set
            {
                this.firstPurchaseLevelField = value;
            }
        }
        public System.Nullable<int> FirstPurchaseTenure
        {
            get
            {
                return this.firstPurchaseTenureField;
            }
            set
            {
                this.firstPurchaseTenureField = value;
            }
        }
        public System.Nullable<System.DateTime> LastPossibleSessionEnd
        {
            get
            {
                return this.lastPossibleSessionEndField;
            }
            set
            {
                this.lastPossibleSessionEndField = value;
            }
        }
        public int SpinCount
        {
            get
            {
                return this.spinCountField;
            }
            set
            {
                this.spinCountField = value;
            }
        }
        public double SumBets
        {
            get
            {
                return this.sumBetsField;
            }
            set
            {
                this.sumBetsField = value;
            }
        }
        public int BetCount
        {
            get
            {
                return this.betCountField;
            }
            set
            {
                this.betCountField = value;
            }
        }
        /// <summary>
        /// The setter accepts any dictionary; replacing it with null makes TrackInflow throw on its
        /// ContainsKey call.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, double> CreditInflow
        {
            get
            {
                return this.creditInflowField;
            }
            set
            {
                this.creditInflowField = value;
            }
        }
        public System.Collections.Generic.Dictionary<string, double> CreditOutflow
        {
            get
            {
                return this.creditOutflowField;
            }
            set
            {
                this.creditOutflowField = value;
            }
        }
        public int WheelSpinCount
        {
            get
            {
                return this.wheelSpinCountField;
            }
            set
            {
                this.wheelSpinCountField = value;
            }
        }
        public System.Collections.Generic.Dictionary<string, double> WheelSpinInflow
        {
            get
            {
                return this.wheelSpinInflowField;
            }
            set
            {
                this.wheelSpinInflowField = value;
            }
        }
        public System.Collections.Generic.Dictionary<string, double> VIPPointInflow
        {
            get
            {
                return this.vIPPointInflowField;
            }
            set
            {
                this.vIPPointInflowField = value;
            }
        }
        public bool HasSpunOnceThisSession
        {
            get
            {
                return this.hasSpunOnceThisSessionField;
            }
            set
            {
                this.hasSpunOnceThisSessionField = value;
            }
        }
        public bool SessionDataFlushed
        {
            get
            {
                return this.sessionDataFlushedField;
            }
            set
            {
                this.sessionDataFlushedField = value;
            }
        }
        public int HighRollerTotalSpins
        {
            get
            {
                return this.highRollerTotalSpinsField;
            }
            set
            {
                this.highRollerTotalSpinsField = value;
            }
        }
        public int HighRollerTierSpins
        {
            get
            {
                return this.highRollerTierSpinsField;
            }
            set
            {
                this.highRollerTierSpinsField = value;
            }
        }
        public System.Nullable<System.DateTime> HighRollerTierStartDate
        {
            get
            {
                return this.highRollerTierStartDateField;
            }
            set
            {
                this.highRollerTierStartDateField = value;
            }
        }

        /// <summary>
        /// Adds amount to the running total for source, creating the entry at 0 first. For example,
        /// TrackInflow("Spin", 50) called twice leaves CreditInflow["Spin"] at 100. Negative
        /// amounts are not rejected and lower the total. A null source makes the dictionary throw.
        /// </summary>
        public void TrackInflow(string source, double amount)
        {
            if (!CreditInflow.ContainsKey(source)) CreditInflow.Add(source, 0);
            CreditInflow[source] += amount;
        }

        /// <summary>
        /// Mirror of TrackInflow for CreditOutflow, so spending accumulates as positive amounts in
        /// its own map.
        /// </summary>
        public void TrackOutflow(string source, double amount)
        {
            if (!CreditOutflow.ContainsKey(source)) CreditOutflow.Add(source, 0);
            CreditOutflow[source] += amount;
        }

        /// <summary>
        /// Same add-or-create pattern for wheel-spin winnings, per source.
        /// </summary>
        public void TrackWheelSpinInflow(string source, double amount)
        {
            if (!WheelSpinInflow.ContainsKey(source)) WheelSpinInflow.Add(source, 0);
            WheelSpinInflow[source] += amount;
        }

        /// <summary>
        /// Same pattern for VIP points; a source seen for the first time starts at 0 before the
        /// amount is added.
        /// </summary>
        public void TrackVIPPointInflow(string source, double amount)
        {
            if (!VIPPointInflow.ContainsKey(source)) VIPPointInflow.Add(source, 0);
            VIPPointInflow[source] += amount;
        }
    }
}

/*
 * Records one spin: the machine, the bet, the time, the user and the outcome, and turns the
 * outcome's winnings into a list of resources. AllWinnings reads Result and User, so both must be
 * set before it is called. Each winning's payout is scaled by the bet, or by 1 for bonus winnings,
 * and by the winning's multiplier. Bonus fragment rewards also yield an extra ante resource.
 */
namespace Engine
{
    public class Spin
    {
        private string machineNameField;
        private double betAmountField;
        private System.DateTime spinTimeField;
        private SpinResult resultField;
        private User userField;
        public Spin()
        {
        }
        public string MachineName
        {
            get
            {
                return this.machineNameField;
            }
            set
            {
                this.machineNameField = value;
            }
        }
        public double BetAmount
        {
            get
            {
                return this.betAmountField;
            }
            set
            {
                this.betAmountField = value;
            }
        }
        public System.DateTime SpinTime
        {
            get
            {
                return this.spinTimeField;
            }
            set
            {
                this.spinTimeField = value;
            }
        }
        public SpinResult Result
        {
            get
            {
                return this.resultField;
            }
            set
            {
                this.resultField = value;
            }
        }
        public User User
        {
            get
            {
                return this.userField;
            }
            set
            {
                this.userField = value;
            }
        }
        /// <summary>
        /// Builds one resource per winning, plus one more for each qualifying bonus fragment, so an
        /// empty Winnings list gives an empty result. Result must not be null, since its Winnings
        /// list is read directly.
        /// </summary>
        public System.Collections.Generic.List<Resource> AllWinnings()
        {
            System.Collections.Generic.List<Resource> collection = new System.Collections.Generic.List<Resource>();
            foreach (var winning in Result.Winnings)
            {
                // Bonus winnings are scaled as if the bet were 1, so the bet size does not change
                // their payout.
                if (winning is BonusWinning)
                {
                    collection.Add(winning.Payout.GetScaledPayout(1, User, winning.Multiplier));
                }
                else
                {
                    collection.Add(winning.Payout.GetScaledPayout(BetAmount, User, winning.Multiplier));
                }
                // A reward type that names a bonus fragment, and is not already an ante type, adds
                // a second resource with an "Ante" suffix counted as amount × multiplier × bet.
                // For example, amount 2, multiplier 3 and bet 5 give 30. This count uses the bet
                // even for bonus winnings.
                if (winning.Payout.RewardType.Contains("BonusFragment") && !winning.Payout.RewardType.Contains("Ante"))
                    collection.Add(new Resource { Name = winning.Payout.RewardType + "Ante", Count = winning.Payout.Amount * winning.Multiplier * BetAmount });
            }
            return collection;
        }
    }
}

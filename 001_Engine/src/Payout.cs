/*
 * Describes one paytable payout (symbol, type, count, reward type name and amount) and turns it
 * into a Resource for a given bet. IsExp, IsFreeSpin and IsBonus compare RewardType with exact,
 * case-sensitive strings. GetScaledPayout leaves free spins, bonuses and fixed payouts at their
 * raw Amount and scales every other payout through CalculatedScaledPayout. That method is public
 * and static, so it can be used without a Payout instance.
 */
namespace Engine
{
    public class Payout
    {
        public Payout()
        {
        }

        public Symbol Symbol { get; set; }

        public string Type { get; set; }

        public int Count { get; set; }

        public string RewardType { get; set; }

        public double Amount { get; set; }

        public bool FixedPayout { get; set; }

        public bool IsExp
        {
            get
            {
                return this.RewardType == "Exp";
            }
        }

        public bool IsFreeSpin
        {
            get
            {
                return this.RewardType == "FreeSpin";
            }
        }

        public bool IsBonus
        {
            get
            {
                return this.RewardType == "Bonus";
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace the scaling. The Resource takes its name from
        /// RewardType. For example, a FreeSpin payout with Amount 10 yields a FreeSpin resource
        /// with Count 10 whatever the bet.
        /// </summary>
        public virtual Resource GetScaledPayout(double bet, User user, double multiplier)
        {
            double amount = Amount;
            if (!this.IsFreeSpin && !this.IsBonus && !this.FixedPayout)
            {
                amount = CalculatedScaledPayout(amount, bet, user, multiplier, this.IsExp);
            }

            return new Resource { Name = RewardType, Count = amount };
        }

        /// <summary>
        /// Multiplies amount by multiplier and bet, and for experience also by the user's level
        /// ExpSpinMultiplier. For example, amount 5, bet 100 and multiplier 2 give 1000, or 1500
        /// with an ExpSpinMultiplier of 1.5. user is read only when isExp is true.
        /// </summary>
        public static double CalculatedScaledPayout(double amount, double bet, User user, double multiplier, bool isExp)
        {
            if (isExp)
            {
                amount *= multiplier * bet * user.Level.ExpSpinMultiplier;
            }
            else
            {
                amount *= multiplier * bet;
            }

            return amount;
        }
    }
}

/*
 * A Winning whose payout is a Bonus credits amount with no symbol and zero count.
 */
namespace Engine
{
    public class BonusWinning : Winning
    {
	    public BonusWinning(double amount)
	    {
		    this.Payout = new Payout()
		    {
			    Amount = amount,
			    Count = 0,
			    RewardType = "Credits",
			    Symbol = null,
			    Type = "Bonus",
		    };
	    }
    }
}

/*
 * Pairs a minimum level with a bet amount as plain properties.
 */
namespace Engine
{
    public class Bet
    {
		private int minLevel;
		private double betAmount;
		
	    public Bet() {
	    }
	    
		public int MinLevel
		{
			get => minLevel;
			set => minLevel = value;
		}
		
		public double BetAmount
		{
			get => betAmount;
			set => betAmount = value;
		}
    }
}

/*
 * Base record of one win, pairing a Payout with a Multiplier that starts at 1; line and scatter
 * wins extend it.
 */
namespace Engine
{
    public class Winning
    {
        public Winning()
        {
            this.Multiplier = 1;
        }


        private Payout _payout;

        public Payout Payout
        {
            get { return _payout; }
            set { _payout = value; }
        }

        private double _multiplier;

        public double Multiplier
        {
            get { return _multiplier; }
            set { _multiplier = value; }
        }
    }
}

namespace Engine
{
    public class IndependantScatterPayout : Payout
    {
        public IndependantScatterPayout()
        {
        }

        /// <summary>
        /// Check to see if the match is correct
        /// </summary>
        public bool ScatterMatch(Symbol symbol)
        {
            if (symbol.Name == Symbol.Name)
            {
                return true;
            }                

            return false;
        }
    }
}

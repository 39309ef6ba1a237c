/*
 * Decides whether a payline is one symbol short of a win on the anticipated symbol by checking
 * only its first Count minus one positions.
 */
using System.Collections.Generic;

namespace Engine
{
    public class LineAnticipation : Anticipation
    {
        public LineAnticipation()
        {
        }

        public bool IsAnticipated(PaylineSymbols line, out int pos, out List<Point2> anticipatingSymbols)
        {
            anticipatingSymbols = new List<Point2>();
            for (int i = 0; i < Count - 1; ++i) // -1 because the anticipation is defined with 1 less symbol to anticipate
            {
                // Wild symbols count as matches. For Count 3, positions 0 and 1 must match and pos
                // becomes 2, the position still awaited.
                if (Symbol != line[i].Symbol && !line[i].Symbol.IsWild())
                {
                    pos = -1;
                    return false;
                }
            }

            pos = Count - 1;
            return true;
        }
    }
}

/*
 * Adds an extension that decides whether one matched line of symbols makes another redundant for a
 * given symbol. Both lines are read from their first element as runs of that symbol or wilds. The
 * left line overrules when its run is at least as long as the right one and its cells match the
 * right run's cells position by position.
 */
using System.Collections.Generic;

namespace Engine
{
    public static class PaylineEx
    {
        public static bool Overrules(this List<SymbolWithPosition> left, List<SymbolWithPosition> right, Symbol symbol)
        {
            bool result = false;

            // What is the greatest length in each case?
            int leftMax = 0;
            int rightMax = 0;

            // Counting stops at the first symbol that is neither the target nor wild, so only the
            // leading run counts. For example, S, Wild, S, X, S gives 3.
            foreach (SymbolWithPosition swp in left)
            {
                if (swp.Symbol == symbol || swp.Symbol.IsWild())
                {
                    leftMax++;
                    continue;
                }
                break;
            }

            foreach (SymbolWithPosition swp in right)
            {
                if (swp.Symbol == symbol || swp.Symbol.IsWild())
                {
                    rightMax++;
                    continue;
                }
                break;
            }

            if (leftMax < rightMax)
            {
                // The right will always overrule
                return false;
            }

            // Reaching here means leftMax >= rightMax, so left has at least rightMax entries and
            // left[i] stays in range. The left overrules only if its first rightMax cells have the
            // same x and y as the right's. When rightMax is 0 the result is true.
            result = true;
            for (int i = 0; i < rightMax; i++)
            {
                if (left[i].x != right[i].x || left[i].y != right[i].y)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }
    }
}

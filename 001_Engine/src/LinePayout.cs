/*
 * Tests whether a payline pays this payout: the first Count positions must each show the payout's
 * symbol or a wild.
 */
using System;
using System.Linq;

namespace Engine
{
    public class LinePayout : Payout
    {
        public LinePayout()
        {
        }

        /// <summary>
        /// Check to see if the match is correct
        /// </summary>
        public bool LineMatches(PaylineSymbols candidate, bool disableWildOnlyPayouts = false)
        {
            bool hasTrueMatch = false;
            for (int i = 0; i < Count; ++i)
            {
                if (!SymbolMatch(candidate[i].Symbol, i))
                {
                    return false;
                }
                if (SymbolTrueMatch(candidate[i].Symbol))
                {
                    hasTrueMatch = true;
                }
            }
            //We check for N+1 to make sure this payout is not partial of another one
            if (Count < candidate.Count)
            {
                // For Count 3, a line A A W B passes because B fails at index 3, while A A A A
                // fails here so that only the longer payout matches it.
                if (SymbolMatch(candidate[Count].Symbol, Count))
                {
                    return false;
                }
            }

            // When disableWildOnlyPayouts is set, a line made only of wilds is rejected, because
            // hasTrueMatch needs at least one exact name match.
            if (disableWildOnlyPayouts && !hasTrueMatch)
            {
                return false;
            }

            return true;
        }

        public bool SymbolMatch(Symbol candidate, int reel)
        {
            return (candidate.Name == Symbol.Name || candidate.IsWild());
        }

        public bool SymbolTrueMatch(Symbol candidate)
        {
            return (candidate.Name == Symbol.Name);
        }

    }
}

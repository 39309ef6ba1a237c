/*
 * Models a reel as a list of weighted symbols. GetTotalStops sums the luck-adjusted weights, while
 * the extension method draws one symbol by BaseWeight alone and ignores luck.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Engine
{
    public class WeightedReelLayout : List<WeightedSymbol>
    {
        public WeightedReelLayout()
        {
        }

        public int GetTotalStops(double luckFactor)
        {
            int total = 0;
            foreach (var symbol in this)
            {
                total += symbol.GetWeight(luckFactor);
            }
            return total;
        }
    }

    public static class WeightedReelLayoutEx
    {
        /// <summary>
        /// Drops symbols with a weight of 0 or less, then walks the rest while subtracting weights:
        /// weights 3 and 1 give a total of 4, and a draw of 3.5 leaves 0.5 after the first, so the
        /// second is picked. If rounding leaves the draw unmatched, the first symbol is returned.
        /// </summary>
        public static Symbol PickSymbolFromWeightedList(this WeightedReelLayout layout, Random Rand)
        {
            var newReel = new List<WeightedSymbol>();
            foreach (var symbol in layout)
            {
                if (symbol.BaseWeight > 0)
                    newReel.Add(symbol);
            }

            double totalw = 0;
            foreach (var sym in newReel)
            {
                totalw += sym.BaseWeight;
            }

            var randStop = Rand.NextDouble() * totalw;

            var stopNum = 0;
            for (var j = 0; j < newReel.Count; j++)
            {
                if (randStop < newReel[j].BaseWeight)
                {
                    stopNum = j;
                    break;
                }
                randStop -= newReel[j].BaseWeight;
            }

            var sym1 = newReel[stopNum].Symbol;
            return sym1;
        }
    }
}

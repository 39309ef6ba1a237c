/*
 * Treats a machine as a list of reels: GetTotalStops multiplies the per-reel totals into a
 * combination count, and GetStopsSum adds them.
 */
using System.Collections.Generic;

namespace Engine
{
    public class WeightedMachineLayout : List<WeightedReelLayout>
    {
        public WeightedMachineLayout()
        {
        }

        /// <summary>
        /// Reels of 10 and 20 stops give 200, and an empty layout gives 1.
        /// </summary>
        public long GetTotalStops(double luckFactor)
        {
            long total = 1;
            foreach (var reelLayout in this)
            {
                total *= reelLayout.GetTotalStops(luckFactor);
            }
            return total;
        }

        public int GetStopsSum(double luckFactor)
        {
            int total = 0;
            foreach (var reelLayout in this)
            {
                total += reelLayout.GetTotalStops(luckFactor);
            }
            return total;
        }
    }
}

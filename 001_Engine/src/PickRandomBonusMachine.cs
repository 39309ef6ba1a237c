/*
 * Builds the hidden contents of a pick bonus from a PickRandomConfig. BuildWinnings draws results
 * by weight, without replacement, until the configured number of EndBonus results has been drawn.
 * It holds back the last EndBonus until enough other picks exist. Drawn results form the
 * offered-winnings queue in draw order, and every result never drawn goes to a second queue.
 * Counts are multiplied by the bet only for results flagged ScaleResult.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class PickRandomBonusMachine : BonusMachine
    {
        /// <summary>
        /// Shared by all instances and used only to seed each instance's own generator, so machines
        /// built together get separate seeds.
        /// </summary>
        private static Random RandSeed = new Random();

        private Random Rand;
        private PickRandomConfig config;

        public PickRandomBonusMachine(PickRandomConfig pickConfig)
        {
            this.config = pickConfig;
            this.Rand = new Random(RandSeed.Next());
        }

        public PickRandomConfig Config
        {
            get
            {
                return this.config;
            }
        }

        public Queue<Resource> BuildWinnings(double betAmount, out Queue<Resource> NonWinnings)
        {
            Queue<Resource> OfferedWinnings = new Queue<Resource>();
            NonWinnings = new Queue<Resource>();

            // The draw works on a copy, so removing picked results leaves the config's list
            // intact.
            List<PickRandomResult> possibleResults = new List<PickRandomResult>();

            foreach(PickRandomResult result in this.config.PossibleResults)
            {
                possibleResults.Add(result);
            }

            int numberOfEndBonuses = 0;
            int numberOfOtherPicks = 0;
            // The loop ends only once NumberFailPicksEndBonus EndBonus results have been drawn.
            // The config therefore needs at least that many EndBonus entries, plus MinimumPicks
            // other entries so the last one can be accepted. A value of 0 or less draws nothing
            // and sends every result to NonWinnings.
            while (numberOfEndBonuses < this.Config.NumberFailPicksEndBonus)
            {
                // Total weight is summed again on every pass because drawn results leave the list.
                float TotalWeight = 0;
                foreach (var result in possibleResults)
                {
                    TotalWeight += result.Weight;
                }

                //just get a float between 0 and the total weight
                float Rand1 = (float)this.Rand.NextDouble() * TotalWeight;

                //build the item selection
                int selectedIndex = 0;
                // Walks the cumulative weights. With weights 1, 3 and 2 (total 6) and Rand1 = 2.5,
                // the first check fails, then 2.5 - 1 = 1.5 is below 3, so index 1 is chosen.
                for (int i = 0; i < possibleResults.Count; i++)
                {
                    //find first instance where the random number is lower than the current weight
                    if (Rand1 < (possibleResults[i].Weight))
                    {
                        selectedIndex = i;
                        break;
                    }
                    Rand1 -= (possibleResults[i].Weight);
                }

                var randResult = possibleResults[selectedIndex];

                // Ensure that we have enough other picks before we add an end bonus
                if (randResult.UnscaledWin.Name == "EndBonus")
                {
                    // Rejecting the final EndBonus redraws without removing it, so the pass
                    // repeats until another result comes up. Earlier EndBonus draws are accepted
                    // whatever MinimumPicks is. For example, with 3 fail picks and MinimumPicks 4,
                    // the third EndBonus is accepted only after four other results have been
                    // drawn.
                    if (numberOfEndBonuses + 1 == this.config.NumberFailPicksEndBonus && numberOfOtherPicks < this.Config.MinimumPicks)
                    {
                        continue;
                    }
                }
                else
                {
                    numberOfOtherPicks++;
                }

                // ScaleResult decides the bet scaling: a count of 20 with bet 50 becomes 1000 when
                // the flag is set, and stays 20 otherwise.
                OfferedWinnings.Enqueue(new Resource
                {
                    Name = randResult.UnscaledWin.Name,
                    Count = randResult.ScaleResult ? randResult.UnscaledWin.Count * betAmount : randResult.UnscaledWin.Count
                });
                // Removing the drawn entry keeps it from being drawn again and keeps it out of
                // NonWinnings.
                possibleResults.Remove(randResult);
                if (randResult.UnscaledWin.Name == "EndBonus")
                {
                    numberOfEndBonuses++;
                }
            }

            // Everything not drawn, including any leftover EndBonus entries, goes to NonWinnings
            // in config order, using the same scaling rule.
            foreach (var item in possibleResults)
            {
                NonWinnings.Enqueue(new Resource
                {
                    Name = item.UnscaledWin.Name,
                    Count = item.ScaleResult ? item.UnscaledWin.Count * betAmount : item.UnscaledWin.Count
                });
            }

            return OfferedWinnings;
        }
    }
}

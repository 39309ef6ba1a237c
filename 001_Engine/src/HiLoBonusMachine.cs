/*
 * Runs a high-low card bonus where card values run from 2 to 14 and the player guesses whether the
 * next value will be higher or lower than the current one. The HiLoConfig passed in supplies
 * weighted results. GetTotalPicks draws one result's Step by weight, and GetReward or GetRewards
 * multiply result rewards by the bet. GetNextValue splits the values into lower and higher sets,
 * draws through PickFrom according to a filter, and reports whether the guess won. All randomness
 * comes from the instance's own Rand.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace Engine
{
    public class HiLoBonusMachine : BonusMachine
    {
        private HiLoConfig config;
        /// <summary>
        /// Shared by every instance and used only to seed each instance's Rand, so machines built
        /// one after another get separate seeds and sequences.
        /// </summary>
        private static Random RandSeed = new Random();
        private Random Rand;

        public HiLoBonusMachine(HiLoConfig hiloConfig) : base()
        {
            config = hiloConfig;
            Rand = new Random(RandSeed.Next());
        }

        public HiLoConfig Config
        {
            get
            {
                return config;
            }
        }

        /// <summary>
        /// Draws a number uniformly in [0, total weight) and subtracts weights in list order until
        /// the number falls below one. With weights 1, 3, 6 and a draw of 5.2: 5.2 leaves 4.2, 4.2
        /// leaves 1.2, and 1.2 is below 6, so the third result's Step is returned. If the loop ends
        /// without a hit, winIndex stays 0 and the first result is used. An empty list throws when
        /// it is indexed.
        /// </summary>
        public int GetTotalPicks()
        {
            float totalWeight = 0f;
            foreach (var hiloResult in config.PossibleResults)
            {
                totalWeight += hiloResult.Weight;
            }

            float number = ((float)Rand.NextDouble()) * totalWeight;
            int winIndex = 0;
            for (int i = 0; i < config.PossibleResults.Count; ++i)
            {
                if (number < config.PossibleResults[i].Weight)
                {
                    winIndex = i;
                    break;
                }
                number -= config.PossibleResults[i].Weight;
            }

            return config.PossibleResults[winIndex].Step;
        }

        /// <summary>
        /// steps must equal the Step of some result; otherwise Find returns null and reading Reward
        /// throws. The matched Reward is used as a multiplier of betAmount.
        /// </summary>
        public double GetReward(int steps, double betAmount)
        {
            int steps1 = steps;
            return config.PossibleResults.Find(r => r.Step == steps1).Reward * betAmount;
        }

        /// <summary>
        /// Returns one amount per result in config order, each being Reward times betAmount; an
        /// empty config gives an empty list.
        /// </summary>
        public List<double> GetRewards(double betAmount)
        {
            List<double> rewards = new List<double>();
            foreach (var r in config.PossibleResults)
            {
                rewards.Add(r.Reward * betAmount);
            }
            return rewards;
        }

        /// <summary>
        /// Suggests the side holding more values from 2 to 14, leaving out currentValue itself. For
        /// 9 there are seven lower values and five higher, giving Low. For 8 both sides hold six,
        /// and a tie gives Hi.
        /// </summary>
        public HiLoChoice GetLogicalChoice(int currentValue)
        {
            List<int> lowCards = new List<int>();
            List<int> hiCards = new List<int>();
            List<int> sameCards = new List<int>();
            for (int i = 2; i < 15; ++i)
            {
                if (i < currentValue)
                {
                    lowCards.Add(i);
                }
                else if (i > currentValue)
                {
                    hiCards.Add(i);
                }
            }

            if (lowCards.Count > hiCards.Count)
            {
                return HiLoChoice.Low;
            }

            return HiLoChoice.Hi;
        }

        /// <summary>
        /// Draws the value after currentValue according to filter, writes it to nextValue on every
        /// path, and returns whether userChoice wins. Hi wins only if the new value is higher, Low
        /// only if it is lower, and any other choice returns true.
        /// </summary>
        public bool GetNextValue(int currentValue, HiLoChoice userChoice, HiLoNextFilter filter, out int nextValue)
        {
            List<int> lowCards = new List<int>();
            List<int> hiCards = new List<int>();
            List<int> sameCards = new List<int>();
            // sameCards collects every value from 2 to 14 except currentValue, so a draw from it
            // never repeats the current card.
            for (int i = 2; i < 15; ++i)
            {
                if (i < currentValue)
                {
                    lowCards.Add(i);
                    sameCards.Add(i);
                }
                else if (i > currentValue)
                {
                    hiCards.Add(i);
                    sameCards.Add(i);
                }
            }

            // Fail forces a loss by drawing from the side opposite the guess. If that side is
            // empty, as with Low on 14, nextValue stays currentValue, which is not lower, so the
            // guess still loses.
            if (filter == HiLoNextFilter.Fail)
            {
                if (userChoice == HiLoChoice.Low)
                {
                    nextValue = hiCards.Count > 0 ? PickFrom(hiCards) : currentValue;
                }
                else //userChoice == HiLoChoice.Hi
                {
                    nextValue = lowCards.Count > 0 ? PickFrom(lowCards) : currentValue;
                }
            }
            else if (filter == HiLoNextFilter.LogicalOrRandom || filter == HiLoNextFilter.LogicalOnlyCentered)
            {
                // A guess is logical when its side holds more than three values, which means
                // currentValue is 6 or above for Low and 10 or below for Hi.
                bool logicalChoice = (userChoice == HiLoChoice.Low && lowCards.Count > 3) ||
                    (userChoice == HiLoChoice.Hi && hiCards.Count > 3);
                if (filter == HiLoNextFilter.LogicalOrRandom)
                {
                    // With LogicalOrRandom, a logical guess wins outright by drawing from its own
                    // side; otherwise any value except the current one is drawn.
                    if (logicalChoice)
                    {
                        if (userChoice == HiLoChoice.Low)
                        {
                            nextValue = PickFrom(lowCards);
                        }
                        else //userChoice == HiLoChoice.Hi
                        {
                            nextValue = PickFrom(hiCards);
                        }
                    }
                    else
                    {
                        nextValue = PickFrom(sameCards);
                    }
                }
                else //LogicalOnlyCentered
                {
                    // With LogicalOnlyCentered, a logical guess's winner is drawn from 4 to 12
                    // only, and that set is never empty here: Low at 6 or above always keeps 4 and
                    // 5, and Hi at 10 or below always keeps 11 and 12. A non-logical guess draws
                    // from the opposite side and loses.
                    if (logicalChoice)
                    {
                        if (userChoice == HiLoChoice.Low)
                        {
                            nextValue = PickFrom(lowCards, true);
                        }
                        else //userChoice == HiLoChoice.Hi
                        {
                            nextValue = PickFrom(hiCards, true);
                        }
                    }
                    else
                    {
                        if (userChoice == HiLoChoice.Low)
                        {
                            nextValue = PickFrom(hiCards);
                        }
                        else //userChoice == HiLoChoice.Hi
                        {
                            nextValue = PickFrom(lowCards);
                        }
                    }                    
                }
            }
            else
            {
                // Any other filter draws uniformly from every value except currentValue.
                nextValue = PickFrom(sameCards);
            }

            if (userChoice == HiLoChoice.Hi)
            {
                return nextValue > currentValue;
            }
            else if (userChoice == HiLoChoice.Low)
            {
                return nextValue < currentValue;
            }

            return true;
        }

        /// <summary>
        /// values must be non-empty, because Rand.Next(0) returns 0 and indexing an empty list
        /// throws. With centered set, only values strictly between 3 and 13 are kept before the
        /// draw, so that filtered list must be non-empty too.
        /// </summary>
        public int PickFrom(List<int> values, bool centered = false)
        {
            if (centered)
            {
                List<int> centeredValues = new List<int>();
                foreach (int v in values)
                {
                    if (v > 3 && v < 13)
                    {
                        centeredValues.Add(v);
                    }
                }
                return centeredValues[Rand.Next(centeredValues.Count)];
            }
            else
            {
                return values[Rand.Next(values.Count)];
            }
        }
    }
}

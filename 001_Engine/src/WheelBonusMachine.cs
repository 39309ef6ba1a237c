/*
 * Plays a wheel bonus round by computing the whole sequence of landings for one play up front.
 * GetResults wraps each configured position in a fresh active WheelGamePosition and picks a total
 * step count by weight. It then makes forward moves through FindPositionWithinRange, which marks
 * each landed position inactive. The returned queue holds one WheelResult per move, in the order
 * of play.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class WheelBonusMachine : BonusMachine
    {
        /// <summary>
        /// Each instance seeds its own generator from this shared one, so separate machines get
        /// separate seeds.
        /// </summary>
        private static Random RandSeed = new Random();
        private Random Rand;

        private WheelConfig config;
        public WheelConfig Config
        {
            get { return config; }
        }

        public WheelBonusMachine(WheelConfig pickConfig)
        {
            this.config = pickConfig;
            this.Rand = new Random(RandSeed.Next());
        }

        public List<WheelPosition> GetPositions(){
            return this.Config.Positions;
        }

        public Queue<WheelResult> GetResults(double betAmount)
        {
            Queue<WheelResult> results = new Queue<WheelResult>();

            //add all positions
            List<WheelGamePosition> availablePositions = new List<WheelGamePosition>();
            // Fresh wrappers on each call keep the Active and Steps marks of one play from
            // carrying into the next, because the WheelPosition objects come from the shared
            // config.
            foreach (WheelPosition pos in this.Config.Positions)
            {
                //add positions
                availablePositions.Add(new WheelGamePosition { Position = pos, Active = true });
            }

            //Step 2: Pick our step array from the weighted lists
            List<WheelSteps> posStep = new List<WheelSteps>();
            foreach (WheelSteps step in this.config.PossibleSteps)
            {
                posStep.Add(step);
            }


            float totalSum = 0;
            foreach (WheelSteps step in posStep)
                totalSum += step.Weight;

            // Picks by weight: with weights 2, 1 and 1 the total is 4, and a draw of 2.5 passes
            // the first entry (leaving 0.5) and stops on the second. If rounding leaves the draw
            // unmatched, stepsNum stays 0.
            float randStop = ((float)this.Rand.NextDouble()) * totalSum;

            int stepsNum = 0;
            for (int j = 0; j < posStep.Count; j++)
            {
                if (randStop < posStep[j].Weight)
                {
                    stepsNum = j;
                    break;
                }
                randStop -= posStep[j].Weight;
            }

            WheelSteps picked = posStep[stepsNum];

            //now try to pick all the possible results with all our weights :)
            bool earlyDeath = false;
            // Starting at -1 lets the first move land on position 0, and that move's step size is
            // the landed position plus one.
            int curPos = -1;
            // A full play makes Steps - 1 standard moves, one WithinDeath move and one Death move,
            // so Steps = 3 gives four results, the last of them paying nothing.
            for (int i = 0; i < (picked.Steps - 1); i++)
            {
                if (earlyDeath)
                    break;
                WheelGamePosition pos = FindPositionWithinRange(curPos, availablePositions, StepType.Standard, out earlyDeath);
                curPos = pos.Position.Position;
                // An early death means no valid landing was found: that move pays 0 and every
                // later phase is skipped.
                if (!earlyDeath)
                {
					results.Enqueue(new WheelResult { Steps = pos.Steps, Winning = pos.Position.Reward });
                }
                else
                {
					results.Enqueue(new WheelResult { Steps = pos.Steps, Winning = 0 });
                }
            }

            if (!earlyDeath)
            {
                WheelGamePosition pos = FindPositionWithinRange(curPos, availablePositions, StepType.WithinDeath, out earlyDeath);
                curPos = pos.Position.Position;
                if (!earlyDeath)
                {
					results.Enqueue(new WheelResult { Steps = pos.Steps, Winning = pos.Position.Reward });
                }
                else
                {
					results.Enqueue(new WheelResult { Steps = pos.Steps, Winning = 0 });
                }
            }


            if (!earlyDeath)
            {
                WheelGamePosition pos = FindPositionWithinRange(curPos, availablePositions, StepType.Death, out earlyDeath);
                curPos = pos.Position.Position;
				results.Enqueue(new WheelResult { Steps = pos.Steps, Winning = 0 });
            }

            return results;

        }

        /// <summary>
        /// Gathers candidates up to SpinMax positions ahead of curPos, treats positions as numbered
        /// 0 to Count - 1 and skips numbers with no entry. Standard needs an unused position and
        /// Death a used one. WithinDeath needs an unused position with a used one within SpinMax
        /// after it, so the Death move that follows has a target.
        /// </summary>
        public WheelGamePosition FindPositionWithinRange(int curPos, List<WheelGamePosition> availablePositions, StepType stepType, out bool earlyDeath)
        {
            earlyDeath = false;
            List<WheelGamePosition> goodPositions = new List<WheelGamePosition>();
            for (int j = 1; j <= this.config.SpinMax; j++)
            {
                int checkPos = (curPos + j) % this.Config.Positions.Count;
                var posTmp = availablePositions.Find(p => p.Position.Position == checkPos);

                if (posTmp != null)
                {

                    if (stepType == StepType.Death)
                    {
                        if (posTmp.Active == false)
                            goodPositions.Add(posTmp);
                    }
                    else if (stepType == StepType.WithinDeath)
                    {

                        if (posTmp.Active == true) //if active then we can kill it later
                        {

                            //now try to find a non active position after it
                            bool foundNonActiveAfter = false;
                            for (int k = 1; k <= this.config.SpinMax; k++)
                            {
                                int deathCheckPos = (checkPos + k) % this.Config.Positions.Count;
                                var deathPosTmp = availablePositions.Find(p => p.Position.Position == deathCheckPos);
                                if (deathPosTmp != null)
                                {
                                    if (deathPosTmp.Active == false)
                                    {
                                        foundNonActiveAfter = true;
                                        break;
                                    }
                                }
                            }

                            if (foundNonActiveAfter == true)
                            {
                                goodPositions.Add(posTmp);
                            }
                        }
                    }
                    else
                    {
                        if (posTmp.Active == true)
                            goodPositions.Add(posTmp);
                    }
                }
            }

            if (goodPositions.Count > 0)
            {
                // The pick is uniform among the candidates and is marked inactive, so later
                // standard moves cannot reuse it.
                WheelGamePosition chosen = goodPositions[this.Rand.Next(goodPositions.Count)];
                chosen.Active = false;
                int stepSize = 0;
                if (chosen.Position.Position > curPos)
                {
                    stepSize = chosen.Position.Position - curPos;
                }
                else
                {
                    // Wrapping past the end: with 12 positions, curPos 10 and a chosen position of
                    // 2, the step size is 12 - 10 + 2 = 4.
                    stepSize = this.Config.Positions.Count - curPos + chosen.Position.Position;
                }
                chosen.Steps = stepSize;
                return chosen;
            }
            else
            {
                // With no candidate, earlyDeath is reported to the caller and a fallback landing
                // is searched: a failed Death search retries as Standard, and any other failed
                // search retries as Death.
                earlyDeath = true;
                bool tmp;
                if (stepType == StepType.Death)
                    return FindPositionWithinRange(curPos, availablePositions, StepType.Standard, out tmp);
                return FindPositionWithinRange(curPos, availablePositions, StepType.Death, out tmp);
            }

        }
    }
}

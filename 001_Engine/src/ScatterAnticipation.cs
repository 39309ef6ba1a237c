/*
 * Decides whether the scatters seen so far, matching the inherited Symbol, can still reach the
 * required Count on later reels. If so, it reports the eligible reel indices after the trigger
 * point and the positions of the scatters. Eligible reels are those whose layout holds the symbol.
 * With a SuperStack pattern, reels whose mechanic weights give the symbol positive weight are
 * added, and each of them may then count as several scatters.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class ScatterAnticipation : Anticipation
    {
        public ScatterAnticipation() : base() { }
		// Scatters can occur in the same spot as freespin mechanics, since scatters can enter in base game and free games

		public bool IsAnticipated(MachineSymbols symbols, SlotConfig config, out List<int> pos, out List<Point2> anticipatingSymbols)
		{
			bool Anticipating = false;
			bool NumberNeeded = false;

			pos = new List<int> ();
			anticipatingSymbols = new List<Point2>();
			int anticipated = 0;
			// This is the number of scatters each remaining eligible reel can supply, and also how
			// many may still be missing when anticipation starts.
			int necessaryFsWeights = 1;
			List<int> fsWeightsIndices = new List<int>();

            for (int i = 0; i < config.Layout.Count; i++)
            {
                if (config.Layout[i].Find (s => s.Symbol == Symbol) != null)
                {
                    fsWeightsIndices.Add(i);
                }
            }
            
            if (config.StickyPattern == "SuperStack")
            {
                for (int i = 0; i < config.Layout.Count; i++)
                {
                    if (config.Layout[i].Find (s => s.Symbol.Name == "SuperStack") != null)
                    {
						WeightedReelLayout reelMechanic = config.MechanicWeights[i];
                        if (reelMechanic.Find (s => s.BaseWeight > 0 && s.Symbol == Symbol) != null) {
                            if (!fsWeightsIndices.Contains(i))
                            {
                                fsWeightsIndices.Add(i);
                                if (config.ManagedFreespinBucketDivisor > 1)
                                {
                                    // For example, with a divisor of 3 each later eligible reel
                                    // counts as 3 scatters, and anticipation starts once Count
                                    // minus 3 are seen.
                                    necessaryFsWeights = config.ManagedFreespinBucketDivisor;
                                }
                            }
                        }
                    }
                }
            }

			for (int i = 0; i < symbols.Count; i++)
			{
				// NumberNeeded is set at the end of an iteration, so the reel that triggers is not
				// listed. Only eligible reels after it are added.
				if (NumberNeeded)
				{
					if (fsWeightsIndices.Contains(i)) pos.Add(i);
				}
				
				if (symbols[i].Find(s => s == Symbol) != null)
				{
					List<Symbol> scat = symbols[i].FindAll(s => s == Symbol);
					anticipated += scat.Count;

					// If the remaining reels can still hold the missing scatters, mark the scatters on this reel as anticipating.
					int scatterSpaceBase = Count - anticipated;
					int scatterSpaceFs = 0;
					foreach (int reelIndex in fsWeightsIndices)
					{
						if (reelIndex > i) scatterSpaceFs += necessaryFsWeights;
					}

					if (scatterSpaceBase <= scatterSpaceFs)
					{
						for (int j = 0; j < symbols[i].Count; j++)
						{
							if (symbols[i][j] == Symbol)
							{
								anticipatingSymbols.Add(new Point2(i, j));
							}
						}
					}
				}

				// The trigger repeats the space check, so anticipation starts only if later
				// eligible reels can still supply the missing scatters.
				if (anticipated == Count - necessaryFsWeights)
				{
					int scatterSpaceBase = Count - anticipated;
					int scatterSpaceFs = 0;
					foreach (int reelIndex in fsWeightsIndices)
					{
						if (reelIndex > i) scatterSpaceFs += necessaryFsWeights;
					}

					if (scatterSpaceBase <= scatterSpaceFs)
					{
						NumberNeeded = true;
						Anticipating = true;
					}
				}
				else if (anticipated == Count)
				{
					// We've got all the scatters and reached here. Time to stop. We'll trigger the payout mechanics, which are the real freespins.
					NumberNeeded = false;
					// Stops listing reels once every scatter has landed.
					break;
				}
			}

            return Anticipating;
        }
    }
}

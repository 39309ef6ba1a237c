/*
 * Builds the reveal sequence for a find-the-pair bonus: a weighted draw picks the winning result,
 * then the player's picks are laid out so that only the winner ever shows twice. BuildWinnings
 * returns the picks in reveal order, and through its out parameter it returns the tiles left
 * unpicked. Every entry's count is the result's unscaled count times the bet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel;

namespace Engine
{
	public class FindPairBonusMachine : BonusMachine
	{
		/// <summary>
		/// Only seeds each instance's own Random, so separate machines draw different sequences.
		/// </summary>
		private static Random RandSeed = new Random();
		private Random Rand;

		private FindPairConfig config;
		public FindPairConfig Config
		{
			get { return config; }
		}

		public FindPairBonusMachine(FindPairConfig pickConfig)
		{
			config = pickConfig;
			Rand = new Random(RandSeed.Next());
		}

		public Queue<GraphicAndResource> BuildWinnings(double betAmount, out Queue<GraphicAndResource> NonWinnings)
		{
			// Rand.Next excludes its bound, so picks runs from MinimumPicks to
			// PossibleResults.Count - 1; for example, 6 results with a minimum of 3 gives 3, 4 or
			// 5 picks.
			int picks = config.MinimumPicks + Rand.Next(config.PossibleResults.Count - config.MinimumPicks);

			Queue<GraphicAndResource> winQueue = new Queue<GraphicAndResource>();			
			NonWinnings = new Queue<GraphicAndResource>();
			
			List<FindPairResult> resultPool = new List<FindPairResult>();
			foreach (FindPairResult r in config.PossibleResults)
			{
				resultPool.Add(r);
			}

			//Determine the winner
			float TotalWeight = 0;
			foreach (FindPairResult r in resultPool)
			{
				TotalWeight += r.Weight;
			}

			// Weighted draw: with weights 1 and 3 (total 4), a roll of 2.5 is not below 1, so it
			// drops to 1.5 and lands on index 1.
			float WinningNumber = (float)Rand.NextDouble() * TotalWeight;
			int WinningIndex = 0;
			for (int i = 0; i < resultPool.Count; i++)
			{
				if (WinningNumber < resultPool[i].Weight)
				{
					WinningIndex = i;
					break;
				}
				else
				{
					WinningNumber -= resultPool[i].Weight;
				}
			}

			FindPairResult winningResult = resultPool[WinningIndex];

			//Build list of resultTypes that won't have a pair
			List<FindPairResult> maybePairs = new List<FindPairResult>();
			// Each non-winning result goes in twice, one entry for each tile of its pair.
			foreach (FindPairResult r in resultPool)
			{
				if (r != winningResult)
				{
					maybePairs.Add(r);
					maybePairs.Add(r);
				}
			}

			//Determine results that couldn't possibly match
			int nonResults = picks - 2;
			List<FindPairResult> nonResultTypes = new List<FindPairResult>();
			// All picks except the two winner reveals go to distinct non-winning types; removing
			// every copy of a type after it is drawn keeps it from showing twice.
			for (int i = 0; i < nonResults; i++)
			{
				//Get result that won't match with it
				FindPairResult fill = maybePairs[Rand.Next(maybePairs.Count)];
				nonResultTypes.Add(fill);
				//Now it's used up
				NonWinnings.Enqueue(new GraphicAndResource { Graphic = fill.Graphic, Name = fill.UnscaledWin.Name, Count = fill.UnscaledWin.Count * betAmount });
				maybePairs.RemoveAll(r => r == fill);
			}

			// Both tiles of each type that was never revealed go to NonWinnings in random order.
			while (maybePairs.Count > 0)
			{
				int FillIndex = Rand.Next(maybePairs.Count);
				FindPairResult fill = maybePairs[FillIndex];

				NonWinnings.Enqueue(new GraphicAndResource { Graphic = fill.Graphic, Name = fill.UnscaledWin.Name, Count = fill.UnscaledWin.Count * betAmount });
				maybePairs.RemoveAt(FillIndex);
			}
			
			// The winner's first tile is shuffled in with the filler, so it can appear at any
			// position.
			nonResultTypes.Add(winningResult);

			//Build queue in random order
			while (nonResultTypes.Count > 0)
			{
				int FillIndex = Rand.Next(nonResultTypes.Count);
				
				FindPairResult fill = nonResultTypes[FillIndex];

				winQueue.Enqueue(new GraphicAndResource { Graphic = fill.Graphic, Name = fill.UnscaledWin.Name, Count = fill.UnscaledWin.Count * betAmount });

				nonResultTypes.RemoveAt(FillIndex);
			}


			// The winner's second tile is always the last pick and completes the only pair.
			winQueue.Enqueue(new GraphicAndResource { Graphic = winningResult.Graphic, Name = winningResult.UnscaledWin.Name, Count = winningResult.UnscaledWin.Count * betAmount });
			return winQueue;
		}
	}
}

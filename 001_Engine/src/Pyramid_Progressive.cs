/*
 * Builds the reveal order for a tiered pick minigame. It walks the rows of config.PossibleResults
 * from row 0 and makes weighted draws without replacement from the current row. A MoveUp draw
 * advances to the next row, while an EndBonus or jackpot draw ends the game. Picks go into the
 * returned queue in draw order, and every item that was never picked, from the last played row and
 * from rows never reached, goes shuffled into NonWinnings. User flags and per-jackpot session
 * counts can script one jackpot, and then draws that would end the game early or give a different
 * jackpot are rejected and redrawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{

    public class PyramidProgressiveMachine : BonusMachine
    {
        private Random Rand;
        private PyramidProgressiveConfig config;
        /// <summary>
        /// Shared seed source: each machine takes its own seed from it in the constructor, so
        /// instances do not all start from the same random sequence.
        /// </summary>
        private static Random RandSeed = new Random();

        public PyramidProgressiveMachine(PyramidProgressiveConfig pickConfig)
        {
            config = pickConfig;
            Rand = new System.Random(RandSeed.Next());
        }

        public PyramidProgressiveConfig Config
        {
            get { return config; }
        }

        /// <summary>
        /// Draws must eventually reach a MoveUp, an EndBonus or the ensured jackpot on every played
        /// row, because rejected draws stay in the pool and are redrawn.
        /// </summary>
        public Queue<Resource> BuildWinnings(User user, double betAmount, out Queue<Resource> NonWinnings)
        {
            // Build payout queue
        	var WinningsQueue = new Queue<Resource> ();
            NonWinnings = new Queue<Resource>();

            bool HasScript = false;
            // Credit floor that stays zero except on the user's first play; an EndBonus is refused
            // until picked credits reach it.
            double AddedCredits = 0;
            double TotalPickedCredits = 0;
            // if this is the first time the user has played the minigame, require at least 5 credits to be picked
            if (!user.HasFlag("firstJackpotPlayed"))
            {
                user.SetFlag("firstJackpotPlayed");
                // TotalPickedCredits adds unscaled counts, so this floor is measured in unscaled
                // units, not in bet-scaled credits.
                AddedCredits = PyramidProgressiveConfig.FtueMinWinMult;
            }
            // Stays true until some jackpot has been picked, and it enables both the tutorial
            // bumper and the flag set at the end of the game.
            bool jackpotTutorial = !user.HasFlag("firstJackpotClaimed");
            string ensuredBonusName = "";

            // check if any jackpot is nearing completion and should be forced, so that user doesn't always lose
            if (jackpotTutorial && user.GetJackpotSessions(config.Name, "MiniJackpot") >= PyramidProgressiveConfig.FtueJackpotBumper)
            {
                // The branches are checked in priority order (tutorial Mini, Grand, Major, Mini),
                // so at most one jackpot is ensured per call.
                HasScript = true;
                ensuredBonusName = "MiniJackpot";
            }
            else if (user.GetJackpotSessions(config.Name, "GrandJackpot") >= config.GrandJackpotBumper)
            {
                HasScript = true;
                ensuredBonusName = "GrandJackpot";
            }
            else if (user.GetJackpotSessions(config.Name, "MajorJackpot") >= config.MajorJackpotBumper)
            {
                HasScript = true;
                ensuredBonusName = "MajorJackpot";
            }
            else if (user.GetJackpotSessions(config.Name, "MiniJackpot") >= config.MiniJackpotBumper)
            {
                HasScript = true;
                ensuredBonusName = "MiniJackpot";
            }

            int currentRow = 0;
            bool playingMiniGame = true;
            while (currentRow < config.PossibleResults.Count)
            {

                int prizesInRow = 0;
                // A fresh copy per row lets picks be removed without changing the config's row
                // lists.
                List<PyramidProgressiveResult> Pool = new List<PyramidProgressiveResult> ();
	            foreach(PyramidProgressiveResult item in config.PossibleResults[currentRow])
	            {
	                Pool.Add (item);
	            }

                // when forcing a jackpot, stay on the row that holds the ensured jackpot
                bool Forced = HasScript ? Pool.Exists((item) => item.UnscaledWin.Name == ensuredBonusName) : false;
                // Forced is true only on the row that holds the ensured jackpot. Lower rows still
                // refuse EndBonus and other jackpots but accept MoveUp, so play climbs until it
                // reaches that row.
                do
                {
                    float pickWeight = 0;
                    foreach (PyramidProgressiveResult possibility in Pool)
                    {
                        pickWeight += possibility.Weight;
                    }
                    // Pick a random item based on it's probability
                    float pickPoint = (float)Rand.NextDouble() * pickWeight;

                    // Weighted pick: with weights 2, 1, 1 the total is 4, and a pickPoint of 2.5
                    // fails index 0 (2.5 is not below 2), drops to 0.5 and selects index 1. If no
                    // index qualifies, index 0 is kept.
                    int indexPicked = 0;
                    for (int i = 0; i < Pool.Count; i++)
                    {
                        if (pickPoint < Pool[i].Weight)
                        {
                            indexPicked = i;
                            break;
                        }

                        pickPoint -= Pool[i].Weight;
                    }

                    var PickedWinning = Pool[indexPicked];

                    // A continue inside the do-while jumps to the condition check while
                    // playingMiniGame is still true, so it redraws without removing the item.
                    if (HasScript)
                    {
                        if (PickedWinning.UnscaledWin.Name == "EndBonus" ||
                            (Forced && PickedWinning.UnscaledWin.Name == "MoveUp") ||
                            (PickedWinning.UnscaledWin.Name.Contains("Jackpot") && PickedWinning.UnscaledWin.Name != ensuredBonusName))
                            continue;
                    }
                    else if (PickedWinning.UnscaledWin.Name == "EndBonus" || PickedWinning.UnscaledWin.Name == "MoveUp")
                    {
                        // A row requires MinimumPicks minus the row index prizes before it can be
                        // left. With MinimumPicks 3, row 0 needs 3, row 1 needs 2, row 2 needs 1
                        // and higher rows need none.
                        if (prizesInRow < Config.MinimumPicks - currentRow)
                        { // check if the amount of prizes picked is less than the amount needed to win minigame,
                            continue;
                        }
                        else if (TotalPickedCredits < AddedCredits && PickedWinning.UnscaledWin.Name == "EndBonus")
                        { // otherwise, check if the credits picked are fewer than the first play's minimum,
                            continue;
                        }
                    }
                    else
                    {
                        // Only prize picks reach this branch. In scripted games prizesInRow never
                        // increments, so the minimum is not applied.
                        prizesInRow++;
                    }

                    // When ScaleResult is set, the shown amount is the bet-scaled count passed
                    // through Round, for example 2.5 at a bet of 800 gives 2000.
                    WinningsQueue.Enqueue(new Resource()
                    {
                        Name = PickedWinning.UnscaledWin.Name,
                        Count = PickedWinning.ScaleResult ? Round(PickedWinning.UnscaledWin.Count * betAmount) : PickedWinning.UnscaledWin.Count
                    });
                    Pool.Remove(PickedWinning);

                    if (PickedWinning.UnscaledWin.Name == "Credits")
                    {
                        TotalPickedCredits += PickedWinning.UnscaledWin.Count;
                    }

                    if (PickedWinning.UnscaledWin.Name == "MoveUp")
                    {
                        // The rest of the row is revealed as non-winnings, and the break leaves
                        // playingMiniGame true so the outer loop plays the next row.
                        SuffleRemainingRow(Pool, NonWinnings, betAmount);

                        currentRow++;
                        break;
                    }

                    if (PickedWinning.UnscaledWin.Name == "EndBonus" || PickedWinning.UnscaledWin.Name.Contains("Jackpot"))
                    {
                        // An EndBonus ends the game without clearing the tutorial; only an actual
                        // jackpot sets the claimed flag.
                        if (jackpotTutorial && PickedWinning.UnscaledWin.Name.Contains("Jackpot"))
                        {
                            user.SetFlag("firstJackpotClaimed");
                        }

                        SuffleRemainingRow(Pool, NonWinnings, betAmount);
                        // Moving past the finished row keeps the trailing loop from putting its
                        // items into NonWinnings a second time.
                        currentRow++;
                        playingMiniGame = false;
                        break;
                    }
                } while (playingMiniGame);

                if (!playingMiniGame)
                {
                    break;
                }
            }

            // Mix the remaining items in each row up and move them to the Nonwinnings Queue
            for (; currentRow < config.PossibleResults.Count; currentRow++)
            {
                // Rows never reached are shuffled whole into NonWinnings. Here the counts are
                // scaled by the bet but not passed through Round.
                List<PyramidProgressiveResult> Pool = new List<PyramidProgressiveResult> ();
	            foreach(PyramidProgressiveResult item in config.PossibleResults[currentRow])
	            {
	                Pool.Add (item);
	            }
                Pool.Shuffle(Rand);

                foreach (PyramidProgressiveResult item in Pool)
                {
                    NonWinnings.Enqueue(new Resource()
                    {
                        Name = item.UnscaledWin.Name,
                        Count = item.ScaleResult ? item.UnscaledWin.Count * betAmount : item.UnscaledWin.Count
                    });
                }
            }

            return WinningsQueue;
        }

        /// <summary>
        /// Truncates to whole units at the value's scale: 1,234,567 becomes 1,000,000, 56,789
        /// becomes 56,000 and 999.7 becomes 999.
        /// </summary>
        private double Round(double value)
        {
            // round off to least significant digit given larger bet multiples
            int mult = 1;
            if (value >= 1000000) { mult = 1000000; }
            else if (value >= 1000) { mult = 1000; }
            return (int)(value / mult) * mult;
        }

        /// <summary>
        /// Shuffles the remaining pool in place with this machine's Rand, then queues each item
        /// with its bet-scaled, unrounded count.
        /// </summary>
        private void SuffleRemainingRow(List<PyramidProgressiveResult> Pool, Queue<Resource> NonWinnings, double betAmount)
        {
            Pool.Shuffle(Rand);
            foreach (PyramidProgressiveResult item in Pool)
            {
                NonWinnings.Enqueue(new Resource()
                {
                    Name = item.UnscaledWin.Name,
                    Count = item.ScaleResult ? item.UnscaledWin.Count * betAmount : item.UnscaledWin.Count
                });
            }
        }
    }

    /// <summary>
    /// One cell of a row: Weight is its relative draw chance within the current pool, and
    /// ScaleResult decides whether Count is multiplied by the bet.
    /// </summary>
    public class PyramidProgressiveResult
    {
        public Resource UnscaledWin;
        public bool ScaleResult;
        public float Weight;
    }
}

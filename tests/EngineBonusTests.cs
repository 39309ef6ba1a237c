/*
 * Tests for the bonus machines and the double-or-nothing machine. Each test loads a machine from
 * its workbook through TestData.Open, plays rounds at a bet of 100 and feeds the results to a
 * fresh User through UpdateResource or UpdateResources. The first group plays one round of each
 * bonus and checks that the user's credits moved by what the round paid. The second group repeats
 * draws, often 200 times, because the machines are random, and checks the rules every draw must
 * keep. The pachinko and pyramid tests call TestData.LoadGameConfig before building their machine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Engine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The engine's bonus machines, each loaded from its workbook in 002_Assets/Resources and played the way the
	/// bonus states in 002_Assets/src (BonusStates.cs, GameStateMachine.cs) join them.
	/// </summary>
	public class EngineBonusTests
	{
		/// <summary>
		/// Every expected prize below is a workbook value scaled by this bet, so a multiplier of 2
		/// shows up as 200 credits.
		/// </summary>
		const double Bet = 100;

		/// <summary>
		/// EnsureSetup runs before the bet is set. Each test reads the starting Credits from its
		/// own user, so only the round's payout moves the value it checks.
		/// </summary>
		static User NewUser()
		{
			User user = new User();
			user.EnsureSetup();
			user.BetAmount = Bet;
			return user;
		}

		/// <summary>
		/// Adds the Count of every pick with the given name. It returns 0 when none match, so
		/// rounds without credit picks still compare cleanly.
		/// </summary>
		static double Sum(IEnumerable<Resource> picks, string name)
		{
			return picks.Where(p => p.Name == name).Sum(p => p.Count);
		}

		// --- one round of each bonus ---

		[Fact]
		public void PickRandomPaysTheCreditPicksScaledByTheBet()
		{
			PickRandomBonusMachine machine = new PickRandomBonusMachine(new PickRandomConfig(TestData.Open("PickRandomBonus")));
			User user = NewUser();
			double before = user.Credits;

			Queue<Resource> hidden;
			List<Resource> picks = machine.BuildWinnings(user.BetAmount, out hidden).ToList();
			// The whole list goes in, the EndBonus marker included; only the Credits total is
			// checked afterwards.
			user.UpdateResources(picks);

			// These are the credit values on the board at a bet of 100. Each credit pick must be
			// one of them, duplicates included.
			double[] offered = { 100, 100, 200, 200, 300, 500, 1000, 2500, 5000 };
			Assert.Equal("EndBonus", picks.Last().Name);
			Assert.All(picks.Where(p => p.Name == "Credits"), p => Assert.Contains(p.Count, offered));
			Assert.Equal(before + Sum(picks, "Credits"), user.Credits);
			// The round is expected to pay at least 200, which two of the lowest 100 picks already
			// reach.
			Assert.True(user.Credits >= before + 200);
		}

		[Fact]
		public void HiLoPaysTheRewardOfTheStepsWonBeforeTheWrongGuess()
		{
			HiLoBonusMachine machine = new HiLoBonusMachine(new HiLoConfig(TestData.Open("HiLoBonus")));
			User user = NewUser();
			double before = user.Credits;

			int card;
			// The first call only deals the opening card; its win result is ignored.
			machine.GetNextValue(0, HiLoChoice.None, HiLoNextFilter.Random, out card);
			int totalSteps = machine.GetTotalPicks();
			int steps = 0;
			while (true)
			{
				// The last allowed step is forced to fail and the one before it to a centred card
				// the logical guess wins. With totalSteps 4, steps 0 and 1 are random, step 2 is
				// centred and step 3 fails, so at most 3 steps are won.
				HiLoNextFilter filter = steps + 1 == totalSteps ? HiLoNextFilter.Fail
					: steps + 1 == totalSteps - 1 ? HiLoNextFilter.LogicalOnlyCentered : HiLoNextFilter.Random;
				// The logical guess is made for the current card, and the out parameter replaces
				// the card with the one drawn.
				if (!machine.GetNextValue(card, machine.GetLogicalChoice(card), filter, out card))
					break;
				steps++;
			}
			double reward = machine.GetReward(steps, user.BetAmount);
			user.UpdateResource(new Resource { Name = "Credits", Count = reward });

			// The ladder is indexed by steps won: 0 wins pays 0 and 3 wins pay 800 at this bet.
			double[] ladder = { 0, 100, 200, 400, 800, 1500, 3000 };
			Assert.InRange(totalSteps, 2, 6);
			// A random step can also lose early, so 0 wins is possible, while the forced fail
			// keeps the count below totalSteps.
			Assert.InRange(steps, 0, totalSteps - 1);
			Assert.Equal(ladder[steps], reward);
			Assert.Equal(before + ladder[steps], user.Credits);
		}

		[Fact]
		public void FindPairPaysThePairFoundWithTheLastPick()
		{
			FindPairBonusMachine machine = new FindPairBonusMachine(new FindPairConfig(TestData.Open("FindPairBonus")));
			User user = NewUser();
			double before = user.Credits;

			Queue<GraphicAndResource> hidden;
			List<GraphicAndResource> picks = machine.BuildWinnings(user.BetAmount, out hidden).ToList();
			// The last pick completes the pair, and only that pick is credited.
			GraphicAndResource last = picks.Last();
			user.UpdateResource(last);

			// The amounts are in graphic order, so the graphic is "Pair" plus the index plus one.
			// For example, 1000 sits at index 3 and must come with "Pair4".
			double[] pairs = { 200, 300, 500, 1000, 2000, 5000 };
			Assert.Contains(last.Count, pairs);
			Assert.Equal("Pair" + (Array.IndexOf(pairs, last.Count) + 1), last.Graphic);
			Assert.Equal(before + last.Count, user.Credits);
		}

		[Fact]
		public void WheelPaysEveryPositionLandedOnBeforeTheDeathStep()
		{
			WheelBonusMachine machine = new WheelBonusMachine(new WheelConfig(TestData.Open("WheelBonus")));
			User user = NewUser();
			double before = user.Credits;

			List<WheelResult> steps = machine.GetResults(user.BetAmount).ToList();
			// Each Winning is a multiplier of the bet, and the final death step's 0 adds nothing.
			List<Resource> credits = steps.Select(s => new Resource { Name = "Credits", Count = s.Winning * user.BetAmount }).ToList();
			user.UpdateResources(credits);

			// These are the wheel's twelve position multipliers in order.
			double[] rewards = { 1, 2, 1, 3, 1, 5, 1, 2, 1, 10, 2, 1 };
			// Starting at -1 makes a first move of n land on index n-1. For example, a move of 3
			// lands on index 2 (pays 100), and from index 10 a move of 5 wraps to 15 % 12 = 3.
			int position = -1;
			double expected = 0;
			// Every step but the last pays its landing position; the last is the death step.
			foreach (WheelResult step in steps.Take(steps.Count - 1))
			{
				position = (position + step.Steps) % rewards.Length;
				expected += rewards[position] * Bet;
			}
			Assert.InRange(steps.Count, 2, 7);
			Assert.Equal(0, steps.Last().Winning);
			Assert.Equal(before + expected, user.Credits);
		}

		[Fact]
		public void PachinkoPaysEachBallByItsBucketAndMultiplier()
		{
			TestData.LoadGameConfig();
			PachinkoBonusMachine machine = new PachinkoBonusMachine(new PachinkoConfig(TestData.Open("PachinkoBonus")));
			User user = NewUser();
			double credits = user.Credits;
			double exp = user.Exp;

			// Five balls, and each yields exactly one reward in the list below.
			Assert.Equal(5, machine.GetBallCount());
			List<PachinkoReward> rewards = new List<PachinkoReward>
			{
				machine.LandInBucket(Bet, 2, "BigWin", user),
				machine.LandInBucket(Bet, 1, "Bottom2", user),
				machine.LandInBucket(Bet, 1, "Bottom3", user),
				machine.LandInBucket(Bet, 3, "Bottom4", user),
				machine.BallExpire(Bet, 1),
			};
			foreach (PachinkoReward reward in rewards)
				user.UpdateResource(reward.Reward);

			// The expected credit gain is 4000 + 200 + 600 + 100 = 4900. The Exp check expects a
			// single gain of 100 times the level's spin multiplier.
			Assert.Equal(credits + 2 * 2000 + 200 + 3 * 200 + 100, user.Credits);
			Assert.Equal(exp + 100 * user.Level.ExpSpinMultiplier, user.Exp);
		}

		[Fact]
		public void PyramidForcedMiniJackpotPaysTheJackpotOnTopOfTheCreditPicks()
		{
			TestData.LoadGameConfig();
			PyramidProgressiveMachine machine = new PyramidProgressiveMachine(new PyramidProgressiveConfig(TestData.Open("PyramidBonus")));
			string name = machine.Config.Name;
			User user = NewUser();
			// The counters must exist before sessions can be incremented on them.
			user.InitJackpotCounters();
			// The test bumps the mini-jackpot sessions up to the config's MiniJackpotBumper and
			// backdates its start by two hours, so BuildWinnings ends the round on MiniJackpot.
			for (int i = 0; i < machine.Config.MiniJackpotBumper; i++)
				user.IncrementJackpotSessions(name);
			user.ProgressiveJackpotData[name]["MiniJackpot"].StartDate = DateTime.UtcNow.AddHours(-2);
			double before = user.Credits;

			Queue<Resource> hidden;
			List<Resource> picks = machine.BuildWinnings(user, user.BetAmount, out hidden).ToList();
			user.UpdateResources(picks);
			// This converts each won jackpot token into credits: the token count is zeroed and the
			// jackpot's current value is credited.
			foreach (string jackpot in new[] { "MiniJackpot", "MajorJackpot", "GrandJackpot" })
			{
				if (user.GetResource(jackpot).Count > 0)
				{
					user.GetResource(jackpot).Count = 0;
					user.UpdateResource(new Resource { Name = "Credits", Count = user.GetJackpot(name, jackpot, 0) });
				}
			}
			// A session is counted and the won jackpot is reset after the claim; the reset must
			// bring Mini sessions back to 0 despite that increment.
			user.IncrementJackpotSessions(name);
			user.ResetJackpot(name, "MiniJackpot");

			Assert.Equal("MiniJackpot", picks.Last().Name);
			Assert.DoesNotContain(picks, p => p.Name == "EndBonus" || p.Name == "MajorJackpot" || p.Name == "GrandJackpot");
			// The credited mini jackpot is expected to be exactly 100000 on top of the credit
			// picks.
			Assert.Equal(before + Sum(picks, "Credits") + 100000, user.Credits);
			Assert.True(user.HasFlag("firstJackpotClaimed"));
			Assert.Equal(0, user.GetJackpotSessions(name, "MiniJackpot"));
		}

		[Fact]
		public void DealNoDealTakingTheDealPaysTheOffer()
		{
			DealNoDealBonusMachine machine = new DealNoDealBonusMachine(new DealNoDealConfig(TestData.Open("DealNoDealBonus")));
			User user = NewUser();
			double before = user.Credits;

			Assert.Equal(5, machine.Config.NumPicks);
			// The first offer is declined, and only the second is credited.
			double passed = machine.GetNextOffer(user.BetAmount);
			double taken = machine.GetNextOffer(user.BetAmount);
			user.UpdateResources(new List<Resource> { new Resource { Name = "Credits", Count = taken } });

			// Whichever offer is taken must lie between these bounds at a bet of 100.
			Assert.Equal(100, machine.MinOffer(Bet));
			Assert.Equal(2000, machine.MaxOffer(Bet));
			Assert.InRange(taken, 100, 2000);
			Assert.Equal(before + taken, user.Credits);
		}

		[Fact]
		public void DoubleOrNothingFirstDoubleUnderTheThresholdDoublesTheWinnings()
		{
			DoubleOrNothingMachine machine = new DoubleOrNothingMachine();
			User user = NewUser();
			double before = user.Credits;

			double winnings;
			// With the flag true and the last argument 1, the first double is a win: asking for
			// Red draws a red suit and 500 becomes 1000.
			DoubleOrNothingCard card = machine.Double(user.DoubleOrNothingData, DoubleOrNothingColor.Red, 500, user.BetAmount, true, 1, out winnings);
			// Only the gain over the 500 stake is credited.
			user.UpdateResource(new Resource { Name = "Credits", Count = winnings - 500 });

			Assert.Equal(1000, winnings);
			Assert.Contains(card, new[] { DoubleOrNothingCard.Heart, DoubleOrNothingCard.Diamond });
			Assert.Equal(before + 500, user.Credits);
			// Double records the drawn card at the end of History.
			Assert.Equal(card, user.DoubleOrNothingData.History.Last());
		}

		// --- the rules the rounds rest on ---

		[Fact]
		public void PickRandomEndsOnTheEndBonusAfterTheMinimumPicksAndHidesTheRest()
		{
			PickRandomConfig config = new PickRandomConfig(TestData.Open("PickRandomBonus"));
			PickRandomBonusMachine machine = new PickRandomBonusMachine(config);
			// Each board entry becomes name plus count, with scaled entries multiplied by the bet.
			// For example, a scaled Credits 5 becomes "Credits500". Sorting makes the comparison
			// ignore order.
			List<string> board = config.PossibleResults.Select(r => r.UnscaledWin.Name + (r.ScaleResult ? r.UnscaledWin.Count * Bet : r.UnscaledWin.Count)).OrderBy(s => s).ToList();

			for (int round = 0; round < 200; round++)
			{
				Queue<Resource> hidden;
				List<Resource> picks = machine.BuildWinnings(Bet, out hidden).ToList();

				// The round holds exactly as many EndBonus picks as the config's fail count, and
				// the last pick is one of them.
				Assert.Equal(config.NumberFailPicksEndBonus, picks.Count(p => p.Name == "EndBonus"));
				Assert.Equal("EndBonus", picks.Last().Name);
				Assert.True(picks.Count(p => p.Name != "EndBonus") >= config.MinimumPicks);
				// The revealed and hidden picks together must rebuild the whole board, with
				// nothing lost or repeated.
				Assert.Equal(board, picks.Concat(hidden).Select(p => p.Name + p.Count).OrderBy(s => s).ToList());
			}
		}

		[Fact]
		public void HiLoGuessesWinOnlyOnTheRightSideAndTheForcedStepsGoAsScripted()
		{
			HiLoBonusMachine machine = new HiLoBonusMachine(new HiLoConfig(TestData.Open("HiLoBonus")));

			// Cards run from 2 to 14.
			for (int card = 2; card <= 14; card++)
			{
				foreach (HiLoChoice choice in new[] { HiLoChoice.Hi, HiLoChoice.Low })
				{
					// Guessing higher than 14 or lower than 2 cannot win, so those pairs are
					// skipped.
					if ((card == 14 && choice == HiLoChoice.Hi) || (card == 2 && choice == HiLoChoice.Low))
						continue;
					for (int i = 0; i < 20; i++)
					{
						int next;
						bool won = machine.GetNextValue(card, choice, HiLoNextFilter.Random, out next);
						// The drawn card never equals the current one, so no guess ends in a tie.
						Assert.NotEqual(card, next);
						// A guess wins exactly when the drawn card lies on the chosen side.
						Assert.Equal(choice == HiLoChoice.Hi ? next > card : next < card, won);
					}
				}

				HiLoChoice logical = machine.GetLogicalChoice(card);
				for (int i = 0; i < 20; i++)
				{
					int next;
					// The centred filter always lets the logical guess win, while the Fail filter
					// is asserted to lose only for cards 4 to 12.
					Assert.True(machine.GetNextValue(card, logical, HiLoNextFilter.LogicalOnlyCentered, out next));
					if (card >= 4 && card <= 12)
						Assert.False(machine.GetNextValue(card, logical, HiLoNextFilter.Fail, out next));
				}
			}
		}

		[Fact]
		public void FindPairRevealsExactlyOnePairAndTheBoardHoldsEveryResultTwice()
		{
			FindPairConfig config = new FindPairConfig(TestData.Open("FindPairBonus"));
			FindPairBonusMachine machine = new FindPairBonusMachine(config);

			for (int round = 0; round < 200; round++)
			{
				Queue<GraphicAndResource> hidden;
				List<GraphicAndResource> picks = machine.BuildWinnings(Bet, out hidden).ToList();
				string pair = picks.Last().Graphic;

				// A round reveals from MinimumPicks up to one fewer pick than there are distinct
				// results.
				Assert.InRange(picks.Count, config.MinimumPicks, config.PossibleResults.Count - 1);
				// The graphic of the last pick appears exactly twice among the picks; every other
				// revealed graphic appears once.
				Assert.Equal(2, picks.Count(p => p.Graphic == pair));
				Assert.All(picks.Where(p => p.Graphic != pair).GroupBy(p => p.Graphic), g => Assert.Single(g));
				Assert.All(picks.Concat(hidden).GroupBy(p => p.Graphic), g => Assert.Equal(2, g.Count()));
				// The board holds each result twice.
				Assert.Equal(config.PossibleResults.Count * 2, picks.Count + hidden.Count);
			}
		}

		[Fact]
		public void WheelLandsOnFreshPositionsWithinSpinMaxAndDiesOnAVisitedOne()
		{
			WheelConfig config = new WheelConfig(TestData.Open("WheelBonus"));
			WheelBonusMachine machine = new WheelBonusMachine(config);

			for (int round = 0; round < 200; round++)
			{
				List<WheelResult> steps = machine.GetResults(Bet).ToList();
				HashSet<int> visited = new HashSet<int>();
				int position = -1;
				for (int i = 0; i < steps.Count; i++)
				{
					Assert.InRange(steps[i].Steps, 1, config.SpinMax);
					position = (position + steps[i].Steps) % config.Positions.Count;
					if (i < steps.Count - 1)
					{
						// HashSet.Add returns false on a repeat, so each paying step must reach a
						// new position and pay that position's reward.
						Assert.True(visited.Add(position));
						Assert.Equal(config.Positions[position].Reward, steps[i].Winning);
					}
					else
					{
						// The final step must land on a position already visited, and it pays
						// nothing.
						Assert.Contains(position, visited);
						Assert.Equal(0, steps[i].Winning);
					}
				}
			}
		}

		[Fact]
		public void WheelWithAOneStepDrawEndsOnADeathThatPaysNothing()
		{
			// a Steps sheet whose only row is a single step: the round is its death step alone
			WheelConfig config = new WheelConfig(TestData.Open("WheelBonus"));
			// The config is edited before the machine is built, so the machine draws only from the
			// new single-step row.
			config.PossibleSteps.Clear();
			config.PossibleSteps.Add(new WheelSteps { Steps = 1, Weight = 1 });

			List<WheelResult> steps = new WheelBonusMachine(config).GetResults(Bet).ToList();

			Assert.Single(steps);
			Assert.InRange(steps[0].Steps, 1, config.SpinMax);
			Assert.Equal(0, steps[0].Winning);
		}

		[Fact]
		public void PyramidFirstRoundKeepsPickingUntilTheMinimumPrizesAndFiveCredits()
		{
			TestData.LoadGameConfig();
			PyramidProgressiveConfig config = new PyramidProgressiveConfig(TestData.Open("PyramidBonus"));
			PyramidProgressiveMachine machine = new PyramidProgressiveMachine(config);

			for (int round = 0; round < 200; round++)
			{
				User user = NewUser();
				user.InitJackpotCounters();
				Queue<Resource> hidden;
				List<Resource> picks = machine.BuildWinnings(user, Bet, out hidden).ToList();

				// The count covers picks before the first MoveUp or EndBonus, that is, the prizes
				// taken on the bottom row.
				int bottomRowPrizes = picks.TakeWhile(p => p.Name != "MoveUp" && p.Name != "EndBonus").Count();
				Assert.True(bottomRowPrizes >= config.MinimumPicks);
				// Each round ends on exactly one terminal pick: either EndBonus or a pick whose
				// name contains Jackpot.
				Assert.Equal(1, picks.Count(p => p.Name == "EndBonus" || p.Name.Contains("Jackpot")));
				if (picks.Last().Name == "EndBonus")
					Assert.True(Sum(picks, "Credits") >= PyramidProgressiveConfig.FtueMinWinMult * Bet);
				// Each result row puts Count copies on the board, so revealed plus hidden picks
				// equals the sum of the counts.
				Assert.Equal(config.PossibleResults.Sum(r => r.Count), picks.Count + hidden.Count);
			}
		}

		[Fact]
		public void DealNoDealOffersAreWholeCreditsInsideAWorkbookRange()
		{
			DealNoDealConfig config = new DealNoDealConfig(TestData.Open("DealNoDealBonus"));
			DealNoDealBonusMachine machine = new DealNoDealBonusMachine(config);

			for (int i = 0; i < 500; i++)
			{
				double offer = machine.GetNextOffer(Bet);
				// Floor leaves the offer unchanged only when it is a whole number.
				Assert.Equal(Math.Floor(offer), offer);
				// The offer must fit at least one row's range scaled by the bet. For example, a
				// row from 2 to 5 accepts 200 to 500.
				Assert.Contains(config.PossibleResults, r => offer >= r.RangeMin * Bet && offer <= r.RangeMax * Bet);
			}
		}

		[Fact]
		public void DoubleOrNothingGuaranteedFirstWinsStopAfterThreeTries()
		{
			DoubleOrNothingMachine machine = new DoubleOrNothingMachine();
			DoubleOrNothingData data = new DoubleOrNothingData();
			double winnings;

			// With the flag true, the first three doubles win whatever colour is asked.
			for (int i = 0; i < 3; i++)
			{
				machine.Double(data, DoubleOrNothingColor.Black, 500, Bet, true, 1, out winnings);
				Assert.Equal(1000, winnings);
			}
			// Each Double call counts as a try.
			Assert.Equal(3, data.TotalTries);

			bool lost = false;
			// From the fourth try wins are no longer guaranteed, and up to 100 tries must produce
			// a loss, shown by winnings of 0.
			for (int i = 0; i < 100 && !lost; i++)
			{
				machine.Double(data, DoubleOrNothingColor.Red, 500, Bet, true, 1, out winnings);
				lost = winnings == 0;
			}
			Assert.True(lost);
		}

		[Fact]
		public void DoubleOrNothingVariantThreeBalancesWinsAndQuadPaysFourTimes()
		{
			DoubleOrNothingMachine machine = new DoubleOrNothingMachine();
			DoubleOrNothingData data = new DoubleOrNothingData();
			// The history is seeded with ten double wins and fifteen quad losses.
			data.DoubleWinHistory.AddRange(Enumerable.Repeat(true, 10));
			data.QuadWinHistory.AddRange(Enumerable.Repeat(false, 15));
			double winnings;

			// Under variant 3 with this history, the double loses: asking for Red draws a black
			// suit and pays 0.
			DoubleOrNothingCard lostCard = machine.Double(data, DoubleOrNothingColor.Red, 500, Bet, false, 3, out winnings);
			Assert.Equal(0, winnings);
			Assert.Contains(lostCard, new[] { DoubleOrNothingCard.Spade, DoubleOrNothingCard.Club });

			DoubleOrNothingCard quadCard = machine.Quad(data, DoubleOrNothingCard.Club, 500, Bet, false, 3, out winnings);
			// With the same history, the quad wins: the asked-for Club is drawn and 500 is paid
			// four times over, 2000.
			Assert.Equal(2000, winnings);
			Assert.Equal(DoubleOrNothingCard.Club, quadCard);
		}
	}
}

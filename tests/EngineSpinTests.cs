using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;

namespace Tests
{
	public class EngineSpinTests
	{
		// Every reel of the shipped Classic machine has the same nine stops:
		// Seven, Seven, Seven, Bar, Cherry, Scatter, Coin, Wild, Bonus.
		const int Stops = 9;

		static SlotMachine LoadClassic()
		{
			TestData.LoadGameConfig();
			return new SlotMachine(new SlotConfig(TestData.Open("Classic")));
		}

		static User NewUser(double credits)
		{
			User user = new User();
			user.EnsureSetup();
			user.Credits = credits;
			return user;
		}

		// The position that stops each reel at the given stop.
		static int Position(params int[] stops)
		{
			int pos = 0;
			for (int i = stops.Length - 1; i >= 0; i--)
				pos = pos * Stops + stops[i];
			return pos;
		}

		[Fact]
		public void SpinDebitsTheBetCreditsTheWinningsAndAddsExp()
		{
			SlotMachine machine = LoadClassic();
			User user = NewUser(100000);

			Spin spin = machine.Spin(100, user);

			double won = spin.AllWinnings().SumResource("Credits");
			double expWon = spin.AllWinnings().SumResource("Exp");
			Assert.Equal(100000 - 100 + won, user.Credits);
			Assert.Equal(user.Level.ExpSpinMultiplier * 100 + expWon, user.Exp);
			Assert.Equal(5, machine.Config.Paylines.Count);
		}

		[Fact]
		public void LineScatterAndIndependentScatterWins()
		{
			SlotMachine machine = LoadClassic();
			User user = NewUser(1000);

			// all reels at stop 0: three rows of five Sevens, each a 5-of-a-kind on three straight lines
			SpinResult sevens = machine.CalculateResultsForPosition(Position(0, 0, 0, 0, 0), user, 1);
			List<WinningLine> lines = sevens.Winnings.OfType<WinningLine>().ToList();
			Assert.Equal(5, lines.Count);
			Assert.All(lines, l => Assert.Equal("Seven", l.Payout.Symbol.Name));
			Assert.All(lines, l => Assert.Equal(5, l.Payout.Count));

			// stop 3 shows Bar, Cherry, Scatter on every reel: five scatters pay 15 free spins
			SpinResult scatters = machine.CalculateResultsForPosition(Position(3, 3, 3, 3, 3), user, 1);
			WinningScatter scatter = scatters.Winnings.OfType<WinningScatter>().Single();
			Assert.Equal("FreeSpin", scatter.Payout.RewardType);
			Assert.Equal(15, scatter.Payout.Amount);

			// stop 4 shows Cherry, Scatter, Coin: each of the five coins pays on its own
			SpinResult coins = machine.CalculateResultsForPosition(Position(4, 4, 4, 4, 4), user, 1);
			Assert.Equal(5, coins.Winnings.OfType<WinningIndependantScatter>().Count());
		}

		[Fact]
		public void LinePaysOnlyItsLongestRunAndWildsSubstitute()
		{
			SlotMachine machine = LoadClassic();
			User user = NewUser(1000);

			// reels 0-2 at stop 1 (Seven, Seven, Bar), reels 3-4 at stop 3 (Bar, Cherry, Scatter): the top and middle
			// rows pay three Sevens, not more, and the bottom row three Bars
			SpinResult three = machine.CalculateResultsForPosition(Position(1, 1, 1, 3, 3), user, 1);
			List<WinningLine> lines = three.Winnings.OfType<WinningLine>().ToList();
			Assert.Equal(3, lines.Count);
			Assert.Equal(2, lines.Count(l => l.Payout.Symbol.Name == "Seven" && l.Payout.Count == 3));
			Assert.Equal(1, lines.Count(l => l.Payout.Symbol.Name == "Bar" && l.Payout.Count == 3));

			// reel 0 at stop 6 (Coin, Wild, Bonus): the Wild completes five Sevens on the middle row, at its multiplier
			SpinResult wild = machine.CalculateResultsForPosition(Position(6, 0, 0, 0, 0), user, 1);
			WinningLine withWild = wild.Winnings.OfType<WinningLine>().First(l => l.Payout.Symbol.Name == "Seven" && l.Payout.Count == 5);
			Assert.Equal(2, withWild.Multiplier);
		}

		[Fact]
		public void ScattersAwardFreeSpinsToTheUser()
		{
			SlotMachine machine = LoadClassic();
			User user = NewUser(1000000);

			Spin spin = null;
			for (int i = 0; i < 500 && (spin == null || spin.AllWinnings().SumResource("FreeSpin") == 0); i++)
				spin = machine.Spin(100, user);

			double freeSpins = spin.AllWinnings().SumResource("FreeSpin");
			Assert.True(freeSpins >= 5);
			Assert.True(user.GetResource("FreeSpin").Count >= freeSpins);
		}

		[Fact]
		public void MultiplierBuffChangesALineWin()
		{
			SlotMachine machine = LoadClassic();
			User user = NewUser(1000);
			int pos = Position(0, 0, 0, 0, 0);
			double plain = machine.CalculateResultsForPosition(pos, user, 1).Winnings.OfType<WinningLine>().First().Multiplier;

			user.BuffManager.ActiveBuffs.Add(new MultiplierBuff { TargetMachine = "Classic", TargetMachineType = "Credits", TargetResource = "Credits", ResourceMultiplier = 3, Active = true });
			double buffed = machine.CalculateResultsForPosition(pos, user, 1).Winnings.OfType<WinningLine>().First().Multiplier;

			Assert.Equal(3 * plain, buffed);
		}
	}
}

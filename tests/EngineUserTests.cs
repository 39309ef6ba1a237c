/*
 * Tests for User state: level-up grants and the daily bonus, the lobby and daily wheels,
 * tournament standing, the progressive jackpot counters and a user mod read from bytes. Each test
 * starts from NewUser, which loads GameConfig first, and then reads levels and wheel payouts from
 * GameConfig.Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Engine;
using Engine.Config;
using Engine.Machine;
using Xunit;

namespace Tests
{
	public class EngineUserTests
	{
		/// <summary>
		/// GameConfig is loaded before the user is built, because the tests go on to read
		/// GameConfig.Instance.
		/// </summary>
		static User NewUser()
		{
			TestData.LoadGameConfig();
			User user = new User();
			user.EnsureSetup();
			return user;
		}

		[Fact]
		public void LevelUpGrantsItsCreditsOnceAndDailyBonusWaitsForItsTime()
		{
			User user = NewUser();
			double credits = user.Credits;
			// Levels is zero-based, so index 2 is level 3.
			Level level3 = GameConfig.Instance.Levels[2];

			user.Exp = level3.RequiredExp;
			// The first check levels the user up and pays the grant; the second finds nothing to
			// do, so the grant is paid once.
			Assert.True(user.CheckLevelUp());
			Assert.False(user.CheckLevelUp());
			Assert.Equal(credits + level3.CreditGrant, user.Credits);
			Assert.Equal(3, user.HighestGrantedLevel);
			Assert.Equal(3, user.GetResource("VIPPoints").Count);

			Resource bonus = user.CollectBonus();
			Assert.Equal(level3.DailyBonus, bonus.Count);
			Assert.Null(user.CollectBonus());
			// Moving LastCollection back one minute past the bonus duration makes the bonus
			// collectable again.
			user.LastCollection = DateTime.Now - TimeSpan.FromMinutes(user.DailyBonusMinuteDuration + 1);
			Assert.NotNull(user.CollectBonus());
		}

		[Fact]
		public void LobbyWheelFirstSpinPaysItsFtueRewardAndUsesASpin()
		{
			User user = NewUser();
			user.UpdateResource(new Resource { Name = LobbyWheelMachine.SpinAmountKey, Count = 2 });
			double credits = user.Credits;
			LobbyWheelMachine wheel = new LobbyWheelMachine(GameConfig.Instance.WheelRewards, GameConfig.Instance.WheelRewardPayouts, new BundleConfig(TestData.Open("Bundles")).Bundles, user);

			LobbyWheelResult result = wheel.Spin();

			// The first spin pays the LargeCredit reward from the first payout row and uses one of
			// the two spins.
			Assert.Equal(WheelRewardType.LargeCredit, result.WheelReward.RewardType);
			Assert.Equal(GameConfig.Instance.WheelRewardPayouts[0].RewardMap[WheelRewardType.LargeCredit], result.CreditGain);
			Assert.Equal(credits + result.CreditGain, user.Credits);
			Assert.Equal(1, user.GetResource(LobbyWheelMachine.SpinAmountKey).Count);
		}

		[Fact]
		public void DailyWheelAtALevelWithoutPayoutsKeepsTheDailySpin()
		{
			// the shipped payouts cover levels 1-3; the lobby builds the daily wheel without bundles
			User user = NewUser();
			// Index 3 is level 4, beyond the levels the payouts cover.
			user.Exp = GameConfig.Instance.Levels[3].RequiredExp;
			user.CheckLevelUp();
			user.LastCollection = DateTime.Now - TimeSpan.FromMinutes(user.DailyBonusMinuteDuration + 1);
			double credits = user.Credits;
			LobbyDailyBonusWheelMachine wheel = new LobbyDailyBonusWheelMachine(GameConfig.Instance.WheelRewards, GameConfig.Instance.WheelRewardPayouts, null, user);

			// Spin returns null, so the daily spin is not used up and no credits move.
			Assert.Null(wheel.Spin());
			Assert.True(wheel.CanSpin());
			Assert.Equal(credits, user.Credits);
		}

		[Fact]
		public void TournamentStandingDecidesTheReward()
		{
			User user = NewUser();
			Tournament tournament = new Tournament
			{
				StartTime = DateTime.UtcNow,
				Duration = TimeSpan.FromHours(1),
				Opponents = new List<TournamentEntrant>
				{
					new TournamentEntrant { CurrentScore = 5000, Recording = new List<TournamentDataPoint>() },
					new TournamentEntrant { CurrentScore = 1000, Recording = new List<TournamentDataPoint>() }
				}
			};
			user.SetTournamentForMachine("Classic", tournament);

			// Places are zero-based: after the first spin the user is place 1, behind 5000 and
			// ahead of 1000, and the reward pool stands at 200.
			user.RecordSpin("Classic", 100, 2000, false);
			Assert.Equal(1, user.GetPlaceInTournament("Classic"));
			Assert.Equal(200, tournament.CurrentRewardPool);

			user.RecordSpin("Classic", 100, 4000, false);
			Assert.Equal(0, user.GetPlaceInTournament("Classic"));
			double credits = user.Credits;
			double reward = user.GrantTournamentReward("Classic");
			// The first place is expected to pay 30% of 600, rounded up to 180.
			Assert.Equal(Math.Ceiling(600 * 0.3), reward);
			Assert.Equal(credits + reward, user.Credits);
		}

		[Fact]
		public void ProgressiveJackpotCountersStartGrowAndReset()
		{
			User user = NewUser();

			user.InitJackpotCounters();
			Assert.True(user.GetJackpot("Classic", "MiniJackpot") >= 0);
			user.IncrementJackpotSessions("Classic");
			Assert.Equal(1, user.GetJackpotSessions("Classic", "MiniJackpot"));

			// Resetting MajorJackpot also clears the Mini sessions, while Grand keeps its 1.
			user.ResetJackpot("Classic", "MajorJackpot");
			Assert.Equal(0, user.GetJackpotSessions("Classic", "MiniJackpot"));
			Assert.Equal(1, user.GetJackpotSessions("Classic", "GrandJackpot"));
			double fresh = user.GetJackpot("Classic", "MajorJackpot");
			// The third argument moves the reading later; the value must grow but stay at or below
			// 1000000.
			double later = user.GetJackpot("Classic", "MajorJackpot", 3600);
			Assert.True(later > fresh);
			Assert.True(later <= 1000000);
		}

		[Fact]
		public void UserModIsAppliedOnce()
		{
			User user = NewUser();
			double credits = user.Credits;
			UserMod mod = new UserMod(new MemoryStream(File.ReadAllBytes(Path.Combine(TestData.Root, "tests", "Data", "UserMod.bytes"))));

			Assert.True(mod.TryExecuteMod(user));
			// A second run reports false, so the 5000 credits and 10 VIP points are added once.
			Assert.False(mod.TryExecuteMod(user));

			Assert.Equal(credits + 5000, user.Credits);
			Assert.Equal(10, user.GetResource("VIPPoints").Count);
			Assert.Equal("mod-1", mod.Version);
		}
	}
}

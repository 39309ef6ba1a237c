/*
 * Checks that GameConfig, BundleConfig and SlotConfig turn the workbooks read through TestData
 * into the expected levels, bets, bundles, lobby layouts, gifts and reel stops.
 */
using System.IO;
using System.Linq;
using Engine;
using Xunit;

namespace Tests
{
	public class EngineConfigTests
	{
		[Fact]
		public void GameConfigLoadsLevelsAndBetsFromTheShippedWorkbook()
		{
			GameConfig config = TestData.LoadGameConfig();

			Assert.True(config.Loaded);
			Assert.Equal(10, config.HighestLevel().LevelNum);
			Assert.Equal(new double[] { 100, 200, 500, 1000 }, config.GetBetsForLevel(3).Select(b => b.BetAmount));
			// Exp of 450 falls halfway through level 3.
			LevelWithPercentage level = config.CalculateLevelForExp(450);
			Assert.Equal(3, level.Level.LevelNum);
			Assert.Equal(0.5f, level.Percent);
			Assert.Equal(2, config.GetMachineLevelForXP(250, 2).Level);
			Assert.Equal(1, GameConfig.FindVersionNumber(TestData.Open("Game")));
		}

		[Fact]
		public void GameConfigVariantSwitchesTheLevelTable()
		{
			GameConfig config = TestData.LoadGameConfig();
			double defaultExp = config.Levels[2].RequiredExp;

			// Levels reads through the active variant. Variant 1 doubles level 3's requirement,
			// and after SetVariant(7) Levels still gives the variant 1 value.
			config.LevelVariants.SetVariant(1);
			double variantExp = config.Levels[2].RequiredExp;
			config.LevelVariants.SetVariant(7);

			Assert.Equal(2 * defaultExp, variantExp);
			Assert.Equal(variantExp, config.Levels[2].RequiredExp);
			config.LevelVariants.SetVariant(0);
		}

		[Fact]
		public void BundleConfigLoadsBundlesPerVariantAndLobby()
		{
			BundleConfig bundles = new BundleConfig(TestData.Open("Bundles"));

			Assert.Equal(4, bundles.Bundles.Count);
			Assert.Equal(3, bundles.GetBundles(1).Count);
			Assert.Equal(4, bundles.GetBundles(5).Count);
			Assert.Equal(3, bundles.GetBundle("Classic2", 0).Level);
			// Classic2 is present under variant 0 but not under variant 1.
			Assert.Null(bundles.GetBundle("Classic2", 1));
			Assert.Equal("LobbyBG", bundles.GetLobbyConfig(1).Filename);
			Assert.False(bundles.IsFullLobby() || bundles.IsOrthoLobby());
			Assert.Equal(CardSize.Big, bundles.LobbyLayouts[0].GetSizeForColumn(0));
			Assert.Equal(500, bundles.GetGift("LikeReward").Count);
			// An unknown gift name yields a count of 0 rather than null.
			Assert.Equal(0, bundles.GetGift("Missing").Count);
			Assert.Equal(1, BundleConfig.FindVersionNumber(TestData.Open("Bundles")));
		}

		[Fact]
		public void AReelStopWithABlankLuckyWeightIsKeptWithLuckyWeightZero()
		{
			SlotConfig config;
			// The raw .bytes file is read from the tests/Data folder under TestData.Root.
			using (Stream stream = File.OpenRead(Path.Combine(TestData.Root, "tests", "Data", "ClassicBarWithoutLuckyWeight.bytes")))
				config = new SlotConfig(stream);

			// Reel 4 keeps all nine stops, with the Bar stop's blank lucky weight read as 0.
			Assert.Equal(9, config.Layout[4].Count);
			Assert.Equal(0, config.Layout[4].Single(s => s.Symbol.Name == "Bar").LuckyWeight);
		}
	}
}

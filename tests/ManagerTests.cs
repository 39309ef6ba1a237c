// The project's managers as the game drives them: incentives, ads and VIP standing.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

public class ManagerTests
{
	[Fact]
	public void RetentionIncentiveCollectedOnItsDayGrantsItsCreditsOnce()
	{
		// Host.Reset clears what earlier tests left, and NewUser then supplies the
		// PendingIncentives that the loop below backdates by one day.
		Host.Reset();
		UserManager.Instance.NewUser();
		User user = UserManager.Instance.User;
		// The install happened a day ago, so the day-1 incentive is due today.
		foreach (Incentive incentive in user.PendingIncentives)
			incentive.CreationTime = incentive.CreationTime.AddDays(-1);
		// RefreshIncentives runs after the backdating, so it works from the shifted CreationTime
		// values.
		IncentiveManager.Instance.RefreshIncentives();
		// Credits are read only after the refresh, so the expected total below counts nothing but
		// the collect.
		double credits = user.Credits;

		List<Incentive> first = IncentiveManager.Instance.CollectRewards();
		// The second collect returns an empty list, which shows the reward is not paid twice.
		List<Incentive> second = IncentiveManager.Instance.CollectRewards();

		RetentionIncentive collected = Assert.IsType<RetentionIncentive>(Assert.Single(first));
		Assert.Equal(1, collected.Day);
		// The expected value is the starting credits plus the Credits summed from the reward; for
		// example, 1,000 before and a reward worth 250 Credits gives 1,250.
		Assert.Equal(credits + ResourceEx.SumResource(collected.Reward, "Credits"), user.Credits);
		Assert.Empty(second);
	}

	[Fact]
	public void AdPreloadEndsFailedWithNoFillAndAHookThenShowsNothing()
	{
		Tests.TestData.StartGame();
		AdManager ads = AdManager.Instance;

		ads.PreloadAds();
		// RunUntil gives up after 120 steps. All() is also true over an empty dictionary, which is
		// why the next lines check that machines exist.
		Host.RunUntil(() => ads.PreloadStateMachines.Values.All(m => m.CurrentState is PreloadFailedAdState), 120);

		Assert.NotEmpty(ads.PreloadStateMachines);
		Assert.All(ads.PreloadStateMachines.Values, m => Assert.IsType<PreloadFailedAdState>(m.CurrentState));
		Assert.False(ads.HasFullScreenAdReady);

		ads.TriggerAdHook("session_start");
		// The three frames let the fill machine handle the hook. It stays idle because no preload
		// succeeded.
		Host.RunFrames(3);

		Assert.IsType<IdleAdState>(ads.FillStateMachine.CurrentState);
		Assert.False(ads.HasFullScreenAdReady);
	}

	[Fact]
	public void VIPPointsAddedMoveTheUsersTier()
	{
		Host.Reset();
		UserManager.Instance.NewUser();
		User user = UserManager.Instance.User;
		VIPTier[] tiers = PlatformConstants.GetConfig<VIPConfig>().Tiers;
		int before = user.CalculateVIPTier();

		// Adding exactly the third tier's PointRequirement should move a new user from tier 0 to
		// tier 2.
		user.AddVIPPoints(tiers[2].PointRequirement, "purchase");

		Assert.Equal(0, before);
		Assert.Equal(2, user.CalculateVIPTier());
	}
}

/*
 * Keeps the user's pending incentives (User.PendingIncentives): time-bound rewards and reminders.
 * An incentive is due from its TargetTime until its ExpireTime. CollectRewards grants the reward of
 * every due, uncollected incentive once and takes it off the list; RefreshIncentives lets each
 * pending incentive re-place itself and drops the expired ones.
 *
 * Install builds the retention incentives (copies of PlatformConstants.RetentionIncentives counted
 * from the install time). The noon incentive (PlatformConstants.AfterNoonIncentive) is replaced on
 * each FlushAndCreateNoonIncentive. The daily bonus and sale incentives are reminders without a
 * reward: one for when the daily bonus can be collected again, one for the active sale's run.
 */
using System;
using System.Collections.Generic;
using Engine;

public class IncentiveManager
{
	public IncentiveManager() { }
	protected static IncentiveManager instance = null;
	public static IncentiveManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new IncentiveManager();
			}
			return instance;
		}
	}

	private User User;
	private Incentive DailyBonusIncentive;
	private Incentive SaleIncentive;

	public void Init(User user)
	{
		User = user;
		DailyBonusIncentive = null;
		SaleIncentive = null;
	}

	public void BuildInstallIncentives()
	{
		DateTime now = DateTime.Now;
		foreach (Incentive template in PlatformConstants.RetentionIncentives)
		{
			RetentionIncentive retention = template as RetentionIncentive;
			RetentionIncentive incentive = new RetentionIncentive().Init(retention.Day, ResourceEx.SumResource(retention.Reward, "Credits"), retention.Id);
			Add(incentive, now);
		}
	}

	public void FlushAndCreateDailyBonusIncentive()
	{
		Flush(DailyBonusIncentive);
		DailyBonusIncentive = new Incentive();
		DailyBonusIncentive.CreationTime = DateTime.Now;
		DailyBonusIncentive.TargetTime = User.LastCollection + TimeSpan.FromMinutes(User.DailyBonusMinuteDuration);
		DailyBonusIncentive.ExpireTime = DailyBonusIncentive.TargetTime.AddDays(1);
		User.PendingIncentives.Add(DailyBonusIncentive);
	}

	public void FlushAndCreateSaleIncentive()
	{
		Flush(SaleIncentive);
		SaleIncentive = null;
		Sale sale = SaleManager.Instance.ActiveSale;
		if (sale == null || !User.SaleTimestamps.ContainsKey(sale.Key))
			return;

		// Sale timestamps are kept in UTC, incentive times in local time.
		DateTime start = User.SaleTimestamps[sale.Key].ToLocalTime();
		SaleIncentive = new Incentive();
		SaleIncentive.CreationTime = DateTime.Now;
		SaleIncentive.TargetTime = start;
		SaleIncentive.ExpireTime = start + sale.Duration;
		User.PendingIncentives.Add(SaleIncentive);
	}

	public void FlushAndCreateNoonIncentive()
	{
		foreach (Incentive incentive in User.PendingIncentives.FindAll(i => i is NoonIncentive))
		{
			Flush(incentive);
		}
		NoonIncentive template = PlatformConstants.AfterNoonIncentive as NoonIncentive;
		Add(new NoonIncentive().Init(ResourceEx.SumResource(template.Reward, "Credits")), DateTime.Now);
	}

	/// <summary>
	/// Grants every due, uncollected reward once and returns the incentives that were granted.
	/// </summary>
	public List<Incentive> CollectRewards()
	{
		List<Incentive> collected = new List<Incentive>();
		DateTime now = DateTime.Now;
		foreach (Incentive incentive in User.PendingIncentives)
		{
			if (incentive.Collected || incentive.Reward == null)
				continue;
			if (now < incentive.TargetTime || now >= incentive.ExpireTime)
				continue;

			User.UpdateResources(incentive.Reward);
			User.Stats.TrackInflow("incentive", ResourceEx.SumResource(incentive.Reward, "Credits"));
			incentive.Collected = true;
			collected.Add(incentive);
		}
		User.PendingIncentives.RemoveAll(i => i.Collected);
		return collected;
	}

	public void RefreshIncentives()
	{
		DateTime now = DateTime.Now;
		foreach (Incentive incentive in User.PendingIncentives)
		{
			incentive.Refresh();
		}
		foreach (Incentive incentive in User.PendingIncentives.FindAll(i => now >= i.ExpireTime))
		{
			Flush(incentive);
		}
	}

	void Add(Incentive incentive, DateTime now)
	{
		incentive.CreationTime = now;
		incentive.Refresh();
		User.PendingIncentives.Add(incentive);
	}

	void Flush(Incentive incentive)
	{
		if (incentive == null)
			return;
		incentive.Clear();
		User.PendingIncentives.Remove(incentive);
	}
}

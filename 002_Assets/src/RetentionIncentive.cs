/*
 * Credits granted for coming back on a given day after install. Init(day, credits, id) sets the
 * day (1 is the calendar day after install), the credits and the incentive's id. Refresh places the
 * incentive on its day: from the start of that day, counted from CreationTime, until the next.
 */
using System;
using System.Collections.Generic;
using Engine;

public class RetentionIncentive : Incentive
{
	public RetentionIncentive()
	{
	}

	public int Day { get; set; }
	public int Id { get; set; }

	public RetentionIncentive Init(int day, double credits, int id)
	{
		Day = day;
		Id = id;
		Reward = new List<Resource>() { new Resource { Name = "Credits", Count = credits } };
		return this;
	}

	public override void Refresh()
	{
		TargetTime = CreationTime.Date.AddDays(Day);
		ExpireTime = TargetTime.AddDays(1);
	}
}

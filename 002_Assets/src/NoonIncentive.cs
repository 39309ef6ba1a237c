/*
 * Credits granted after noon. Init(credits) sets the credits. Refresh places the incentive at the
 * first noon after CreationTime; it can be collected until the noon after that.
 */
using System;
using System.Collections.Generic;
using Engine;

public class NoonIncentive : Incentive
{
	public NoonIncentive()
	{
	}

	public NoonIncentive Init(double credits)
	{
		Reward = new List<Resource>() { new Resource { Name = "Credits", Count = credits } };
		return this;
	}

	public override void Refresh()
	{
		DateTime noon = CreationTime.Date.AddHours(12);
		if(noon <= CreationTime)
			noon = noon.AddDays(1);
		TargetTime = noon;
		ExpireTime = noon.AddDays(1);
	}
}

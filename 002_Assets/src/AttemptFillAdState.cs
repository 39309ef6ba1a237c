/*
 * Fill-side twin of AttemptPreloadAdState. Walks a placement's network list from FillIndex to find
 * the first network that can show an ad now: it must pass its Util availability check, must not be
 * network-throttled when the placement uses network throttles, and must have a show state
 * (chartboostxpromo or lifestreet). Each skipped entry becomes a new AttemptFillAdState one index
 * further. Running past the end moves on to the fallback placement from its first network, or,
 * without one, ends the walk in IdleAdState.
 */
using UnityEngine;
using Engine;

public class AttemptFillAdState : AdState
{
	public AttemptFillAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback)
	{
		FillIndex = index;
	}

	public override void EnterState ()
	{
		base.EnterState();
		bool shouldCheck = false;
		if(Placement.Networks.Count > FillIndex)
		{
			string networkName = Placement.Networks[FillIndex];
			shouldCheck = true;
			if(networkName == "chartboost" && !Util.HasChartboost())
				shouldCheck = false;
			else if(networkName == "chartboostsecondary" && !Util.HasChartboost())
				shouldCheck = false;
			else if(networkName == "chartboostxpromo" && !Util.HasChartboost())
				shouldCheck = false;
			else if(networkName == "applovin" && !Util.HasApplovin())
				shouldCheck = false;
			else if(networkName == "amazon" && !Util.HasAmazonAds())
				shouldCheck = false;
			else if (networkName == "lifestreet" && !Util.HasLifestreetAds())
				shouldCheck = false;
			else if (networkName == "admob" && !Util.HasAdMobAds())
				shouldCheck = false;
			else if (Placement.UseNetworkThrottle && AdManager.Instance.IsThrottled(networkName))
				shouldCheck = false;

			if(shouldCheck)
			{
				switch(networkName)
				{
				case "chartboostxpromo":
					StateMachine.TransitionTo(new ShowCrossPromoChartboostAdState(Placement, FallbackPlacement, FillIndex));
					break;
				case "lifestreet":
					StateMachine.TransitionTo(new ShowLifestreetAdState(Placement, FallbackPlacement, FillIndex));
					break;
				default:
					StateMachine.TransitionTo(new AttemptFillAdState(Placement, FallbackPlacement, FillIndex + 1));
					break;
				}
			}
			else
			{
				StateMachine.TransitionTo(new AttemptFillAdState(Placement, FallbackPlacement, FillIndex + 1));
			}
		}
		else if(FallbackPlacement != null)
		{
			StateMachine.TransitionTo(new AttemptFillAdState(FallbackPlacement, null, 0));
		}
		else
		{
			StateMachine.TransitionTo(new IdleAdState());
		}
	}
}

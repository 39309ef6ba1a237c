/*
 * Walks a placement's network list from FillIndex to find the first network that can be preloaded.
 * The network must pass its Util availability check and be one of applovin, admob or chartboost.
 * Each skipped entry becomes a new AttemptPreloadAdState one index further. Running past the end
 * ends in PreloadFailedAdState.
 */
using UnityEngine;
using Engine;

public class AttemptPreloadAdState : BaseState
{
	private int FillIndex;
	private AdPlacement Placement;
	public AttemptPreloadAdState(AdPlacement placement, int index){
		Placement = placement;
		FillIndex = index;
	}

	public override void EnterState ()
	{
		base.EnterState();
		bool shouldCheck = false;
		// Example: for Networks = ["amazon", "admob"] starting at 0, amazon falls through to the
		// default case and index 1 is tried; admob then becomes PreloadAdmobAdState if AdMob is
		// available. At index 2 the list is exhausted.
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

			
			if(shouldCheck)
			{
				switch(networkName)
				{
				case "applovin":
					StateMachine.TransitionTo(new PreloadAppLovinAdState(Placement, FillIndex));
					break;
				case "admob":
					StateMachine.TransitionTo(new PreloadAdmobAdState(Placement, FillIndex));
					break;
				case "chartboost":
					StateMachine.TransitionTo(new PreloadChartboostAdState(Placement, FillIndex));
					break;
				// Networks that pass the availability check but have no preload state, such as
				// amazon or chartboostxpromo, are skipped here.
				default:
					StateMachine.TransitionTo(new AttemptPreloadAdState(Placement, FillIndex + 1));
					break;
				} 	
			}
			else
			{
				StateMachine.TransitionTo(new AttemptPreloadAdState(Placement, FillIndex + 1));
			}
		}
		else
		{
			// No fallback placement is consulted; an exhausted list simply ends the walk.
			StateMachine.TransitionTo(new PreloadFailedAdState());
		}	
	}
}

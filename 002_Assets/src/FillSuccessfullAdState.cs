/*
 * Terminal success step of a fill attempt. It passes the index of the network that filled to
 * UpdateThrottles, returns the machine to IdleAdState and logs an adPlacementFilled event with the
 * placement name.
 */
using UnityEngine;
using Engine;
using System.Collections.Generic;

public class FillSuccessfullAdState : AdState
{
	private int SuccessIndex;
	public FillSuccessfullAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback){
		SuccessIndex = index;
	}
	
	public override void EnterState ()
	{
		base.EnterState();
		UpdateThrottles(SuccessIndex);
		StateMachine.TransitionTo(new IdleAdState());
		
		// The event is logged after the transition call returns, reading this state's own
		// Placement field.
		StatsManager.Instance.LogEvent("adPlacementFilled", new Dictionary<string, object>{
			{"placement", Placement.Name},
		});
	}
}

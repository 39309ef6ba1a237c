/*
 * Failure step of a fill attempt. It passes the failed index to UpdateThrottles and retries the
 * same placement and fallback one network further down. For example, a failure at index 2 starts
 * AttemptFillAdState at index 3.
 */
using UnityEngine;
using Engine;

public class FillFailedAdState : AdState
{
	private int FailedIndex;
	public FillFailedAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback){
		FailedIndex = index;
	}
			
	public override void EnterState ()
	{
		base.EnterState();
		UpdateThrottles(FailedIndex);
		StateMachine.TransitionTo(new AttemptFillAdState(Placement, FallbackPlacement, FailedIndex + 1));
	}
}

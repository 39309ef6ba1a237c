/*
 * Base of the fill-side ad states. It carries the placement being filled, the placement to fall
 * back to once the first one's networks are exhausted, and the name of the network the state
 * stands for. UpdateThrottles stamps the throttles of the placement (and of the network at the
 * given index) with the current time. AdFilled and AdFillFailed end the attempt at this state's
 * index in FillSuccessfullAdState or FillFailedAdState.
 */
using UnityEngine;
using Engine;

public class AdState : BaseState
{
	protected int FillIndex;

	public AdState(AdPlacement placement, AdPlacement fallback)
	{
		Placement = placement;
		FallbackPlacement = fallback;
	}

	public AdPlacement Placement { get; private set; }
	public AdPlacement FallbackPlacement { get; private set; }
	public string NetworkName { get; set; }

	public void UpdateThrottles(int index)
	{
		AdManager.Instance.UpdateThrottles(Placement, index);
	}

	public void AdFilled()
	{
		StateMachine.TransitionTo(new FillSuccessfullAdState(Placement, FallbackPlacement, FillIndex));
	}

	public void AdFillFailed()
	{
		StateMachine.TransitionTo(new FillFailedAdState(Placement, FallbackPlacement, FillIndex));
	}
}

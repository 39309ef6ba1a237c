/*
 * Base of the network steps that try to show an ad for a placement: it remembers which entry of
 * the placement's network list it stands for, so that AdFilled and AdFillFailed report that index.
 */
using UnityEngine;
using Engine;

public class ShowAdState : AdState
{
	public ShowAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback)
	{
		FillIndex = index;
	}

	public override void EnterState ()
	{
		base.EnterState();
		Debug.Log("Requesting ad: " + Placement.Name + " on " + NetworkName);
	}
}

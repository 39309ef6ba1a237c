/*
 * Base component through which each ad network reports load results to the ad states as three
 * parameterless events. Preload does nothing unless a subclass overrides it.
 */
using UnityEngine;
using System;

public class AdStatusListener : MonoBehaviour 
{
	public event Action OnAdFilled;
	public event Action OnAdFillFailed;
	public event Action OnAdComplete;

	public void RaiseAdFilled()
	{
		// Raising an event with no subscribers would throw a NullReferenceException, hence each
		// check.
		if(OnAdFilled != null)
			OnAdFilled();
	}

	public void RaiseAdFillFailed()
	{
		if(OnAdFillFailed != null)
			OnAdFillFailed();
	}
	public void RaiseOnAdComplete()
	{
		if(OnAdComplete != null)
			OnAdComplete();
	}

	public virtual void Preload()
	{

	}
}

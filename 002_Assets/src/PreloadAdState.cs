/*
 * Shared preload step. It binds one persistent AdStatusListener for the state's lifetime and waits
 * for that listener's outcome. On fill it goes to PreloadCompletedAdState. On failure it resumes
 * the AttemptPreloadAdState walk at the next index. The network-specific subclasses only choose
 * which listener to pass in.
 */
using UnityEngine;
using Engine;

public class PreloadAdState : BaseState
{
	protected AdPlacement Placement;
	protected AdStatusListener Listener;
	protected int FillIndex;
	public PreloadAdState(AdPlacement placement, int index, AdStatusListener listener){
		Placement = placement;
		Listener = listener;
		FillIndex = index;
	}
	
	public override void EnterState ()
	{
		// Handlers are attached before Preload because a listener can raise its event
		// synchronously inside Preload, for example when an ad is already cached.
		Listener.OnAdFilled += Listener_OnAdFilled;
		Listener.OnAdFillFailed += Listener_OnAdFillFailed;
		Listener.Preload();
		Debug.Log("Preloading: " + GetType().Name);
		base.EnterState();
	}

	private void Listener_OnAdFillFailed ()
	{
		Debug.Log("PreloadFailed: " + GetType().Name);
		StateMachine.TransitionTo(new AttemptPreloadAdState(Placement, FillIndex + 1));
	}

	private void Listener_OnAdFilled ()
	{
		Debug.Log("Preloaded: " + GetType().Name);
		StateMachine.TransitionTo(new PreloadCompletedAdState());
	}

	public override void ExitState ()
	{
		// The listeners outlive the state, so without unsubscribing a later event would drive a
		// state that is no longer active.
		Listener.OnAdFilled -= Listener_OnAdFilled;
		Listener.OnAdFillFailed -= Listener_OnAdFillFailed;
		base.ExitState();
	}
}

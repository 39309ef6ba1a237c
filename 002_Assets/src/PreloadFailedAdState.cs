/*
 * Marker state that every network in the list failed to preload.
 */
using UnityEngine;
using Engine;

public class PreloadFailedAdState : BaseState
{
	public PreloadFailedAdState()
	{
	}
}

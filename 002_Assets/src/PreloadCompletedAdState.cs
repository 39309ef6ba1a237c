/*
 * Marker state that a preload succeeded; it adds no behaviour.
 */
using UnityEngine;
using Engine;

public class PreloadCompletedAdState : BaseState
{
	public PreloadCompletedAdState()
	{
	}
}

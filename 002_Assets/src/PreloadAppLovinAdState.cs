/*
 * Binds the preload step to AdManager's shared AppLovin listener.
 */
using UnityEngine;
using Engine;

public class PreloadAppLovinAdState : PreloadAdState
{
	public PreloadAppLovinAdState(AdPlacement placement, int index) : base(placement, index, AdManager.Instance.AppLovinListener)
	{
	}
}

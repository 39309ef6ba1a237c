/*
 * Binds the preload step to AdManager's shared AdMob listener.
 */
using UnityEngine;
using Engine;

public class PreloadAdmobAdState : PreloadAdState
{
	public PreloadAdmobAdState(AdPlacement placement, int index) : base(placement, index, AdManager.Instance.AdmobListener)
	{
	}
}

/*
 * Binds the preload step to AdManager's shared Chartboost listener.
 */
using UnityEngine;
using Engine;

public class PreloadChartboostAdState : PreloadAdState
{
	public PreloadChartboostAdState(AdPlacement placement, int index) : base(placement, index, AdManager.Instance.ChartboostListener)
	{
	}
}

/*
 * Pachinko bonus view: started with the bet and the number of balls, raises each reward a ball
 * earns.
 */
using System;
using UnityEngine;
using Engine;

public interface IPachinkoBonusView : IBonusView, IView
{
	event Action<PachinkoReward> OnReward;

	void Init(double curBetAmount, int ballCount);
}

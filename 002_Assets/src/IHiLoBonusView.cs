/*
 * Higher-or-lower bonus view: shows the reward table and each card, takes the player's choice and
 * shows the final reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

public interface IHiLoBonusView : IBonusView, IView
{
	event Action OnDisplayCompleted;
	event Action<HiLoChoice> OnHiLoChoice;

	void Init(List<double> winTable);
	void DisplayValue(int value, bool initial, bool success);
	void SetButtonState(bool higher, bool lower, bool highSelected, bool lowSelected);
	void UpdateRewards(int pos);
	void GameOver(double amount);
}

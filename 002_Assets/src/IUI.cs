/*
 * HUD updates: credits, win and experience values with optional instant change, notices, the
 * level-up dialog, the spin-button lock, the free-spin count and spin experience.
 */
using System;
using UnityEngine;
using Engine;

public interface IUI
{
    void UpdateCredits(float value, bool instant = false);
    void UpdateWin(float value, bool delta = false, bool instant = false);
    void UpdateNotif(String text);
    void UpdateLargeNotif(String text);
    void UpdateExp(float value, bool instant = false);
    void ShowLevelUpDialog(Level newLevel);
    void LockSpinButton(float delta);
    void ShowFreeSpinCount(int count);
    void HideFreeSpinCount();
    void SpinExp(float exp);
}

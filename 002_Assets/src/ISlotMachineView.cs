/*
 * Slot machine screen view. It builds and exposes the reels, starts them together and stops them
 * one by one, changes reel speeds, plays animations and sounds, and schedules timed callbacks. It
 * also updates sticky symbols and reel highlights and saves the user. Its events report bet
 * changes, touches, spins, waits and animation ends. The Raise methods let callers fire the
 * cannot-afford, free spin, bonus round, wait-complete and double events on demand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

public interface ISlotMachineView : IView
{
    event EventHandler<BetChangedEventArgs> OnBetChanged;
	event EventHandler<ReelTouchedEventArgs> OnReelTouched;
    event EventHandler OnScreenTouched;
    event EventHandler OnSpin;
    event EventHandler<SpinCompleteEventArgs> OnSpinComplete;
    event EventHandler OnClearAnimations;
    event EventHandler OnWaitComplete;

    event EventHandler OnCannotAffordSpin;
    event EventHandler OnFreeSpin;
    event EventHandler OnBonusRound;
    event EventHandler OnDouble;
    event EventHandler OnAnimationComplete;

    List<ReelView> Reels { get; }
    bool DragModeEnabled { get; set; }

    void BuildReels(int count);
    TimerEntry AddTimerEntry(float delta, Action callback);
    void DisplayAnimation(SlotAnimation anim);
    float PlaySound(string sound, float vol = 1, float startOffset = 0);
    void StopSounds();

    void StartSpinningAllReels();
    void StopAnimations();
    void StopSpinning(int reelIndex, bool instant, List<int> anticipationSymbols);
    void SpinningStarted();
    void SpinningComplete();
    void ChangeReelSpeeds(float speed);
    void SetReelSpinSpeed(float speed);

    void UpdateStickySymbols(List<StickySymbolBuff> stickies);

    void RaiseCannotAffordSpin();
    void RaiseFreeSpin();
    void RaiseBonusRound();
    void RaiseWaitComplete();
    void RaiseDouble();

    void ShowReelHighlight(int reelNum);
    void HideAllHighlights();
    void SaveUser();

}

/*
 * Top-level game contract: it exposes the current screen state machine and raises slot-selection,
 * transition-complete and lobby events. It also toggles the UI, runs transitions and loads the
 * lobby.
 */
using System;
using UnityEngine;

public interface IGame
{
    ScreenStateMachine CurrentScreenStateMachine { get; }

    event EventHandler<SlotSelectEventArgs> OnSlotSelected;
    event EventHandler TransitionComplete;
    event EventHandler OnGotoLobby;

    void DeactivateUI();
    void ActivateUI();
    void Transition(TransitionTarget target, TransitionType type, TransitionDialog dialog);
    void LoadLobby();

    bool UIAdjustmentsAllowed { get; set; }
}

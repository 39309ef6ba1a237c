/*
 * Closes an auto-spin run. It records the run's total winnings as a quest resource, shows a
 * summary dialog with that total and, for the "Transition" clear pattern, clears sticky symbols.
 * After the dialog's duration it reports that no spin is affordable and goes idle.
 */
using Engine;
using System.Collections.Generic;

public class FinishAutoSpin : SlotsGameState
{
    public FinishAutoSpin() : base()
    {}

    public override void EnterState()
    {
        UserManager.Instance.SetQuestResource(SlotMachine.Config.Name + "_Freespin_Result", (StateMachine as AutoSpinSlotsStateMachine).TotalWinnings, false);
        ShowFreeSpinSummaryDialogAnimation anim = new ShowFreeSpinSummaryDialogAnimation
        {
            TotalWinnings = (StateMachine as AutoSpinSlotsStateMachine).TotalWinnings
        };

        View.DisplayAnimation(anim); 
        // ExitAutoSpin runs once the summary dialog's duration has passed.
        View.AddTimerEntry(anim.Duration, ExitAutoSpin);

        if (SlotMachine.Config.StickyClearPattern == "Transition")
        {
            View.UpdateStickySymbols(new List<StickySymbolBuff>(), true, false);
        }

        base.EnterState();
    }

    public void ExitAutoSpin()
    {
        View.StopAnimations(false);

        (StateMachine as SlotsStateMachine).View.RaiseCannotAffordSpin();
        StateMachine.TransitionTo(new IdleGameState());
    }

    public override void ExitState()
    {
        base.ExitState();
    }
}

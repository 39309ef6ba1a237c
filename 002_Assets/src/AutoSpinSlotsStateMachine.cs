/*
 * Runs the stretch of a slot spin between the reels stopping and the awarding of winnings.
 * PlayPreBonusCheckAnimationGameState plays queued animations one state per animation, passing the
 * same list to each successor it creates. CheckBonusGameState reads the user's Bonus and FreeSpin
 * resources and the last spin's trade winnings to pick a trigger animation and a timer. When that
 * timer fires, its callback raises the bonus round or free spins on the view. WaitGameState then
 * holds until the view reports that its wait is complete, and enters the state it was given.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Engine;

public class PlayPreBonusCheckAnimationGameState : SlotsGameState
{
    /// <summary>
    /// Shared by reference with every successor animation state, so removals and re-adds made here
    /// carry over to the next state.
    /// </summary>
    List<SlotAnimation> Animations;
    /// <summary>
    /// Set only when handing off to another animation state, so that ExitState leaves the view's
    /// animations running across the handoff.
    /// </summary>
    bool NextStateIsAnimation = false;

    public PlayPreBonusCheckAnimationGameState(List<SlotAnimation> anims) : base()
    {
        Animations = anims;
    }

    public override void EnterState()
    {
        var b = UserManager.Instance.User.BuffManager.GetValidActiveBuffs(SlotMachine.Config.Name, SlotMachine.Config.BetResource);
        // While a MeltingStickySymbolBuff is active for this machine and bet resource, the
        // secondary UI stays disabled.
        var wm = b.Find(x => x is MeltingStickySymbolBuff);
        if (wm == null)
        {
            GameLogic.SecondaryUIEnabled = true;
        }

        base.EnterState();

        if (Animations.Count > 0)
        {
            SlotAnimation anim = Animations[0];
            // Marks the head as played so HasUnplayedAnimations can tell when a full pass of the
            // rotation is done.
            anim.RanOnce = true;

            if (anim.UILockTime > 0f)
            {
                View.DragModeEnabled = false;
            }
            else
            {
                View.DragModeEnabled = true;
            }

            // A non-negative duration advances the queue on a timer. A negative duration waits for
            // the view's completion event instead.
            if (anim.Duration >= 0f)
            {
                View.AddTimerEntry(anim.Duration, CycleAnimation);
            }
            else
            {
                View.OnAnimationComplete += OnAnimationCompleteCycle;
            }

            View.DisplayAnimation(anim);
            // A zero-duration animation still gets a zero-length timer but shows no notification.
            if (anim.Duration != 0f && !string.IsNullOrEmpty(anim.Notif))
            {
                GameLogic.UI.UpdateNotif(anim.Notif);
            }
        }
        else
        {
            // With an empty queue, CycleAnimation goes straight on to CheckBonusGameState.
            View.DragModeEnabled = true;
            CycleAnimation();
        }
    }
    void OnAnimationCompleteCycle(object sender, EventArgs e)
    {
        CycleAnimation();
    }

    public override void ExitState()
    {
        GameLogic.SecondaryUIEnabled = false;
        // Unsubscribes so that later completion events cannot cycle a state that has already been
        // left.
        View.OnAnimationComplete -= OnAnimationCompleteCycle;
        if (!NextStateIsAnimation)
        {
            View.StopAnimations(false);
        }
        base.ExitState();
    }

    void View_OnClearAnimations(object sender, System.EventArgs e)
    {
        // Drops the current head, redisplays only the mandatory animations that remain, then moves
        // on to the bonus check.
        Animations.RemoveAt(0);
        foreach (SlotAnimation anim in Animations)
        {
            if (anim.Mandatory)
            {
                View.DisplayAnimation(anim);
            }
        }

        StateMachine.TransitionTo(new CheckBonusGameState());
    }

    /// <summary>
    /// Rotates the queue and decides the next state. Example: [A(loops), B] becomes [B, A], and
    /// since B has not run, a new state plays B. After B it becomes [A], and because A already ran,
    /// CheckBonusGameState follows.
    /// </summary>
    public void CycleAnimation()
    {
        // Timer callbacks can fire after this state has exited. The Active check ignores them.
        if (Active)
        {
            if (Animations.Count > 0)
            {
                SlotAnimation anim = Animations[0];
                Animations.Remove(anim);
                if (anim.CanLoop)
                {
                    Animations.Add(anim);
                }
            }
            if (Animations.Count == 0)
            {
                StateMachine.TransitionTo(new CheckBonusGameState());
            }
            else
            {
                if (!HasUnplayedAnimations())
                {
                    StateMachine.TransitionTo(new CheckBonusGameState());
                }
                else
                {
                    NextStateIsAnimation = true;
                    StateMachine.TransitionTo(new PlayPreBonusCheckAnimationGameState(Animations));
                }
            }
        }
    }

    /// <summary>
    /// True while any queued animation still has RanOnce false.
    /// </summary>
    private bool HasUnplayedAnimations()
    {
        bool result = Animations.Find(a =>
        {
            return (a.RanOnce == false);
        }) != null;
        return result;
    }
}

public class CheckBonusGameState : SlotsGameState
{
    public CheckBonusGameState()
        : base()
    {

    }

    public override void EnterState()
    {
        base.EnterState();

        // A pending Bonus resource takes priority over free spins.
        if (User.GetResource("Bonus").Count > 0)
        {
            TradeResult result = LastSpin.Result.Winnings.Find(w => w is TradeResult) as TradeResult;
            Payout p;
            // When the spin's trade produced the bonus, the BonusFragment payout symbol is shown
            // instead. The fragment-trade animation plays only if in-machine progression is on.
            if (result != null && result.Payout.RewardType == "Bonus")
            {
                p = SlotMachine.Config.Payouts.Find(Meter => Meter.RewardType.Contains("BonusFragment"));

                if (GameLogic.InMachineProgressionEnabled)
                {
                    View.DisplayAnimation(new BonusFragmentTradeAnimation(GameLogic.ProgressMeter.CompletionAnimationTime));
                }
            }
            else
            {
                p = SlotMachine.Config.Payouts.Find(Meter => Meter.RewardType == "Bonus");
            }
            if (p != null)
            {
                View.DisplayAnimation(new BonusSymbolTriggeredAnimation(p.Symbol));
            }
            // A fixed three-second timer, not the animation's own end, triggers
            // View_OnAnimationComplete.
            View.AddTimerEntry(3f, View_OnAnimationComplete);
            View.PlayBonusSound();
        }
        else if (!(StateMachine is AutoSpinSlotsStateMachine) && User.GetResource("FreeSpin").Count > 0)
        {
            TradeResult result = LastSpin.Result.Winnings.Find(w => w is TradeResult) as TradeResult;
            if (result != null && result.Payout.RewardType == "FreeSpin")
            {
                // Free spins that came from the trade skip the trigger animation and go straight
                // to the completion handling.
                View_OnAnimationComplete();
            }
            else
            {
                View.DisplayAnimation(new BonusSymbolTriggeredAnimation(SlotMachine.Config.Payouts.Find(p => p.RewardType == "FreeSpin").Symbol));
                // A "Quick" freespin transition waits 1 second. Any other value waits 3.
                View.AddTimerEntry(SlotMachine.Config.FreespinTransition == "Quick" ? 1 : 3, View_OnAnimationComplete);
                View.PlayFreespinSound();
            }
        }
        else
        {
            StateMachine.TransitionTo(new AwardWinningsGameState());
        }
    }

    void View_OnAnimationComplete()
    {
        // The timer may fire after this state has been left.
        if (!Active)
        {
            return;
        }

        Debug.Log("BONUS ANIMATION COMPLETE");

        TradeSource source = LastSpin.Result.Winnings.Find(w => w is TradeSource) as TradeSource;
        TradeResult result = LastSpin.Result.Winnings.Find(w => w is TradeResult) as TradeResult;

        // A trade pair in the winnings takes precedence. For free spins, the source payout's
        // reward type is passed to the view.
        if (source != null && result != null)
        {
            if (result.Payout.RewardType == "FreeSpin")
            {
                (StateMachine as SlotsStateMachine).View.RaiseFreeSpin(source.Payout.RewardType);
                StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
            }
            else if (result.Payout.RewardType == "Bonus")
            {
                (StateMachine as SlotsStateMachine).View.RaiseBonusRound();
                StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
            }
        }
        else if (User.GetResource("Bonus").Count > 0)
        {
            (StateMachine as SlotsStateMachine).View.RaiseBonusRound();
            StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
        }
        else if (!(StateMachine is AutoSpinSlotsStateMachine) && User.GetResource("FreeSpin").Count > 0)
        {
            // For example, a count of 5 shows "5 Free Power Spins!".
            GameLogic.UI.UpdateLargeNotif((int)User.GetResource("FreeSpin").Count + " Free Power Spins!");
            (StateMachine as SlotsStateMachine).View.RaiseFreeSpin(null);
            StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
        }
    }
}

public class WaitGameState : SlotsGameState
{
    SlotsGameState Next;
    public WaitGameState(SlotsGameState next)
        : base()
    {
        Next = next;
    }

    public override void EnterState()
    {
        base.EnterState();
        // A new delegate is created here, but removal with an equal delegate still works because
        // delegate equality compares target and method.
        View.OnWaitComplete += new EventHandler(StateMachine_OnWaitComplete);
    }

    void StateMachine_OnWaitComplete(object sender, EventArgs e)
    {
        View.OnWaitComplete -= new EventHandler(StateMachine_OnWaitComplete);
        // Next was built when this state was constructed and is entered only once the view signals
        // that the wait is complete.
        StateMachine.TransitionTo(Next);
    }
}

/*
 * Plays the post-spin animation queue one entry per state instance, passing the same list to a
 * fresh instance of itself after each step. CycleAnimation moves the current entry off the front,
 * or to the back if it can loop. It also decides when to stop, which is when the list empties or,
 * during auto play, once every entry has run once. Spin and clear requests cut the queue short and
 * show the remaining mandatory animations first. Then they hand over to FinalizeSpinGameState.
 */
using Engine;
using System.Collections.Generic;
using UnityEngine;

public class PlayPostSpinAnimationGameState : SlotsGameState
{
    /// <summary>
    /// The list is shared by reference with later instances and is changed in place.
    /// </summary>
    private List<SlotAnimation> Animations;
    /// <summary>
    /// This is set only when handing over to another instance of this state, so ExitState leaves
    /// the current animation running.
    /// </summary>
    private bool NextStateIsAnimation = false;

    public PlayPostSpinAnimationGameState(List<SlotAnimation> anims) : base()
    {
        Animations = anims;
    }

    public override void EnterState()
    {
        // enable secondary ui for this state as it's a fresh state transition
        List<Buff> validactivebuffs = UserManager.Instance.User.BuffManager.GetValidActiveBuffs(SlotMachine.Config.Name, SlotMachine.Config.BetResource);
        Buff b = validactivebuffs.Find(delegate(Buff buff)
        {
            return buff is MeltingStickySymbolBuff;
        });

        if (b == null) // don't enable secondary ui for Melting sticky wilds bonus
        {
            GameLogic.SecondaryUIEnabled = true;
        }

        View.OnSpin += UIBridge_OnSpin;
        View.OnClearAnimations += View_OnClearAnimations;
        View.OnFlushMandatoryAnimations += View_FlushMandatoryAnimations;

        GameLogic.OnDoubleOrNothing += TriggerDoubleOrNothing;
        base.EnterState();

        if (Animations.Count > 0)
        {
            SlotAnimation anim = Animations[0];
            // RanOnce is what HasUnplayedAnimations checks to end auto play.
            anim.RanOnce = true;

            // Any entry with UILockTime > 0 also makes the spin and clear handlers ignore input.
            if (anim.UILockTime > 0)
            {
                View.DragModeEnabled = (false);
            }
            else
            {
                View.DragModeEnabled = (true);
            }

            // A non-negative Duration advances on a timer. A negative one waits for the view's
            // completion event. A Duration of 0 fires at once and shows no notif.
            if (anim.Duration >= 0)
            {
                View.AddTimerEntry(anim.Duration, CycleAnimation);
            }
            else
            {
                View.OnAnimationComplete += OnAnimationCompleteCycle;
            }
            View.DisplayAnimation(anim);

            if (anim.Duration != 0 && !string.IsNullOrEmpty(anim.Notif))
            {
                GameLogic.UI.UpdateNotif(anim.Notif);
            }
        }
        else
        {
            View.DragModeEnabled = (true);

            // With an empty list, CycleAnimation moves straight to finalizing.
            CycleAnimation();
        }
    }

    private void OnAnimationCompleteCycle(object sender, System.EventArgs e)
    {
        CycleAnimation();
    }

    public override void ExitState()
    {
        View.OnClearAnimations -= View_OnClearAnimations;
        View.OnFlushMandatoryAnimations -= View_FlushMandatoryAnimations;
        View.OnSpin -= UIBridge_OnSpin;

        GameLogic.OnDoubleOrNothing -= TriggerDoubleOrNothing;

        GameLogic.SecondaryUIEnabled = false;
        View.OnAnimationComplete -= OnAnimationCompleteCycle;

        //do not stop the mandatory animation because in Melting sticky, the last sticky needs to be playing when bonus meter is full and starting free spins
        if (!NextStateIsAnimation)
        {
            View.StopAnimations(false);
        }

        base.ExitState();
    }

    void View_OnClearAnimations(object sender, System.EventArgs e)
    {
        // A lock anywhere in the list blocks the clear, not only on the current entry.
        SlotAnimation anim = Animations.Find(delegate(SlotAnimation a)
        {
            return a.UILockTime > 0;
        });

        if (anim != null)
        {
            return;
        }

        // The first entry is the one showing. Only the later mandatory ones are shown again.
        if (Animations.Count > 0)
            Animations.RemoveAt(0);

        foreach (SlotAnimation a in Animations)
        {
            if (a.Mandatory)
            {
                View.DisplayAnimation(a);
            }
        }

        StateMachine.TransitionTo(new FinalizeSpinGameState());
    }

    void View_FlushMandatoryAnimations(object sender, System.EventArgs e)
    {
        foreach (SlotAnimation a in Animations)
        {
            if (a.Mandatory)
            {
                View.DisplayAnimation(a); // Display all the manditory animations
            }
        }        
       
        // After a flush the list is empty, so the next CycleAnimation finalizes.
        Animations.Clear(); // Remove the display animations
    }

    public void CycleAnimation()
    {
        if (Active)
        {
            if (Animations.Count > 0)
            {
                SlotAnimation first = Animations[0];
                // Example: [A(loop), B] becomes [B, A], and after B plays it becomes [A] again. In
                // manual play a looping entry keeps cycling until the player spins or clears.
                Animations.Remove(first);
                if (first.CanLoop)
                {
                    Animations.Add(first);
                }
            }

            // Auto play stops once every entry has run once, even if looping ones remain.
            if (StateMachine is AutoSpinSlotsStateMachine && !HasUnplayedAnimations())
            {
                StateMachine.TransitionTo(new FinalizeSpinGameState());
            }
            else if (Animations.Count == 0)
            {
                StateMachine.TransitionTo(new FinalizeSpinGameState());
            }
            else if (Autospinning && !HasUnplayedAnimations())
            {                
                StateMachine.TransitionTo(new FinalizeSpinGameState());
            }
            else
            {
                this.NextStateIsAnimation = true;
                StateMachine.TransitionTo(new PlayPostSpinAnimationGameState(Animations));
            }
        }
    }

    private bool HasUnplayedAnimations()
    {
        SlotAnimation firsta = Animations.Find(delegate(SlotAnimation a)
        {
            return !a.RanOnce;
        });

        return firsta != null;
    }

    void UIBridge_OnSpin(object sender, System.EventArgs e)
    {
        SlotAnimation uiLockTimeAnim = Animations.Find(delegate(SlotAnimation a)
        {
            return a.UILockTime > 0;
        });
        if(uiLockTimeAnim != null)
        {
            return;
        }

        bool fireFlush = false; 

        SlotAnimation anim = Animations.Count > 0 ? Animations[0] : null;
        // Win-line animations make the finalize state treat the spin as user-started. It then
        // stops animations with that flag and spins again.
        if (anim is WinningLineAnimation || anim is AllWinningLinesAnimations)
            fireFlush = true;

        if (Animations.Count > 0)
            Animations.RemoveAt(0);

        foreach (SlotAnimation a in Animations)
        {
            if (a.Mandatory)
            {
                View.DisplayAnimation(a);
            }
        }

        StateMachine.TransitionTo(new FinalizeSpinGameState(fireFlush));
    }
}

/*
 * Grades a spin's total credit win against bet multiples and queues one summary win animation with
 * a matching sound. It hands that queue to PlayPostSpinAnimationGameState, or goes straight to
 * FinalizeSpinGameState when nothing was won.
 */
using Engine;
using System.Collections.Generic;
using UnityEngine;

public class CheckForBigWinAnimationState : SlotsGameState
{
    public CheckForBigWinAnimationState() : base()
    { }

    public override void EnterState()
    {
        base.EnterState();

        List<SlotAnimation> anims = new List<SlotAnimation>();

        double totalWinnings = LastSpin.AllWinnings().SumResource("Credits");
        if (totalWinnings > 0)
        {
            BigWinType type = BigWinType.Not;
            // A threshold of 0 turns its tier off. The Mega and Epic checks run only inside the
            // Big branch. Example: bet 10 with thresholds 5, 10 and 20 grades a win of 60 as
            // BigWin, 150 as MegaWin and 250 as EpicWin, because the later check overwrites the
            // earlier one.
            if (SlotMachine.Config.BigWinThreshold > 0 && totalWinnings > LastSpin.BetAmount * SlotMachine.Config.BigWinThreshold)
            {
                type = BigWinType.BigWin;

                if (SlotMachine.Config.MegaWinThreshold > 0 && totalWinnings > LastSpin.BetAmount * SlotMachine.Config.MegaWinThreshold)
                {
                    type = BigWinType.MegaWin;
                }

                if (SlotMachine.Config.UltraWinThreshold > 0 && totalWinnings > LastSpin.BetAmount * SlotMachine.Config.UltraWinThreshold)
                {
                    type = BigWinType.EpicWin;
                }
            }

            // Sound stays null for MegaWin and EpicWin.
            string sound = null;

            // Set sound
            if (type != BigWinType.MegaWin && type != BigWinType.EpicWin)
            {
                // Get sound.
                Winning first = null;
                if (LastSpin.Result.Winnings.Count > 0)
                {
                    first = LastSpin.Result.Winnings[0];
                }

                // If no Winning was found, or the Winning doesn't have a match sound, calculate one.
                if (first == null || first.Payout == null || first.Payout.Symbol == null || string.IsNullOrEmpty(first.Payout.Symbol.MatchSound))
                {
                    // The fallback sound is picked from the total credits won and the bet.
                    sound = SlotMachine.Config.GetWinSound(LastSpin.AllWinnings().SumResource("Credits"), LastSpin.BetAmount);
                }
                else
                {
                    sound = first.Payout.Symbol.MatchSound;
                }
            }

            // Empty line and scatter lists are passed, so only the total and the grade reach the
            // animation.
            anims.Add(new AllWinningLinesAnimations(new List<WinningLine>(), new List<WinningScatter>(), LastSpin.AllWinnings().SumResource("Credits"), false, type, sound));
        }

        // The list is empty only when no credits were won.
        if (anims.Count > 0)
        {
            StateMachine.TransitionTo(new PlayPostSpinAnimationGameState(anims));
        }
        else
        {
            StateMachine.TransitionTo(new FinalizeSpinGameState());
        }
    }

    public override void ExitState()
    {
        base.ExitState();
    }
}

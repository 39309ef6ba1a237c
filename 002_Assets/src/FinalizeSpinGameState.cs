/*
 * Ends a spin. It stops animations and either chains the next auto spin or ends the run when
 * credits run out. In normal play it refreshes credits, then may offer a post-bonus rewarded video
 * on a ten-minute cooldown or start the rating flow, either of which cancels auto play. After that
 * it spins again or goes idle.
 */
using Engine;
using System;

public class FinalizeSpinGameState : SlotsGameState
{
    private bool userInitiated;

    public FinalizeSpinGameState(bool initiated = false) : base()
    {
        userInitiated = initiated;
    }

    public override void EnterState()
    {
        base.EnterState();

        View.StopAnimations(userInitiated);
        // The auto-spin machine skips the credit refresh, the video, the rating and the idle
        // state.
        if (StateMachine is AutoSpinSlotsStateMachine)
        {
            // Check if they can still afford a spin, we want to cancel out of the autospin before
            // the spin begins so we can cleanly revert back to user state
            if (SlotMachine.CanSpin(User.BetAmount, User))
            {
                View.SetReelSpinSpeed(SlotMachine.Config.SpinningSpeed);
                AttemptSpin();
            }
            else
            {
                StateMachine.TransitionTo(new FinishAutoSpin());
            }
            return;
        }

        GameLogic.UI.UpdateCredits(User.Credits, false);

        double winnings = LastSpin.AllWinnings().SumResource("Credits");
        // This is the win as a multiple of the bet: 250 won on a bet of 50 gives 5.
        double percent = winnings / LastSpin.BetAmount;
        bool needToShowVideo = false;

        bool eligibleForWatchToEarn = AdManager.Instance.EligableForWatchToEarn();

        if (eligibleForWatchToEarn)
        {
            bool isBonusSpin = LastSpin.Result.Winnings.Find((Winning w) => w is BonusWinning) != null;
            if (isBonusSpin && AdManager.Instance.HasFullScreenAdReady) 
            {
                // A missing key means the video is due. Otherwise it is due only after the stored
                // time.
                needToShowVideo = UserManager.Instance.User.Dates.ContainsKey("PostBonusVideo") ? UserManager.Instance.User.Dates["PostBonusVideo"] < DateTime.UtcNow : true;
            }
        }

        if(needToShowVideo)
        {
            GameLogic.Autospinning = false;
            UserManager.Instance.User.Dates["PostBonusVideo"] = DateTime.UtcNow + TimeSpan.FromMinutes(10);

            GameLogic.ShowWatchToEarnDialog();
        }
        else if (GameLogic.TryRateAppFlow(percent))
        {
            GameLogic.Autospinning = false;
        }

        // Autospinning may have just been cleared above, so a video or rating prompt stops auto
        // play.
        if (Autospinning)
        {
            View.SetReelSpinSpeed(SlotMachine.Config.SpinningSpeed);
            AttemptSpin();
            GameLogic.ToggleDoubleOrNothing(false);
        }
        else if (userInitiated)
        {
            // This path is reached when the player pressed spin during win-line animations.
            AttemptSpin();
        }
        else
        {
            StateMachine.TransitionTo(new IdleGameState());
        }
    }
}

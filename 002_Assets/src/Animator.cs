/*
 * Declares the animation requests that slot states hand to the view, each one a SlotAnimation
 * subclass. The constructors fix the timing flags for each kind: CanLoop, Duration, UILockTime and
 * sometimes Mandatory. The properties and fields carry the data the view needs to play it.
 * SpinningGameState passes an UpdateStickySymbolsAnimation straight to View.DisplayAnimation.
 * PreBonusCheckAnimationState collects ResouceGrantAnimation and DelayAnimation instances into a
 * list and adds up their UILockTime values to lock the spin button, so a class's UILockTime
 * directly lengthens that lock.
 */
using UnityEngine;
using System.Collections.Generic;
using Engine;
using Engine.Config;

public class BonusFragmentGrantExpAnimation : SlotAnimation
{

    public BonusFragmentGrantExpAnimation()
    {
        base.CanLoop = false;
        // Keeps the UI locked for half a unit while the fragment experience grant plays.
        base.UILockTime = 0.5f;
    }

    public Winning Winning { get; set; }

    public double Count { get; set; }

    public double FromBetAmount { get; set; }

    public bool TriggerExpBar { get; set; }
}

public class SpinExpGrantAnimation : SlotAnimation
{
    public SpinExpGrantAnimation()
    {
        base.CanLoop = false;
    }
}

public class ExpGrantAnimation : SlotAnimation
{
    public ExpGrantAnimation()
    {
        base.CanLoop = false;
        base.UILockTime = 0.5f;
    }

    public WinningIndependantScatter Item { get; set; }

    public double Count { get; set; }

    public double FromBetAmount { get; set; }

    public bool TriggerExpBar { get; set; }
    public bool DoubleExp { get; set; }
}

/// <summary>
/// Automatically closes the dialog after a certain amount of time
/// </summary>
public class ShowStaticDialogAnimation : SlotAnimation
{
    /// <summary>
    /// The dialog stays up for 3 and the UI stays locked for the same 3, so nothing can be tapped
    /// until the dialog closes itself.
    /// </summary>
    public ShowStaticDialogAnimation(string name)
    {
        DialogName = name;
        base.CanLoop = false;
        base.Duration = 3;
        base.UILockTime = 3f;
    }

    public string DialogName { get; set; }
}

/// <summary>
/// Shows a dialog when you've reached a new level
/// </summary>
public class ShowLevelUpDialogAnimation : SlotAnimation
{
    public ShowLevelUpDialogAnimation()
    {
        CanLoop = false;
        Duration = -1;
    }

    public Level Level { get; set; }
    public bool HasNewBet { get; set; }
    public double NewBet { get; set; }
}

public class ShowSaleDialogAnimation : SlotAnimation
{
    public ShowSaleDialogAnimation()
    {
        CanLoop = false;
        Duration = -1;
    }
}

public class ShowMachineLevelUpDialogAnimation : SlotAnimation
{
    public ShowMachineLevelUpDialogAnimation()
    {
        Duration = -1;
        Mandatory = true;
        CanLoop = false;
    }

    public string MachineName { get; set; }
    public MachineLevelUp LevelUp { get; set; }
    public int Rarity { get; set; }
}

public class ShowMachineLevelUpDooberAnimation : SlotAnimation
{
    public ShowMachineLevelUpDooberAnimation()
    {
        Duration = 1;
        Mandatory = false;
        CanLoop = false;
    }

    public MachineLevelUp LevelUp { get; set; }
}

public class ShowHighRollerUnlockAnimation : SlotAnimation
{
    public ShowHighRollerUnlockAnimation()
    {
        Duration = -1;
        Mandatory = true;
        CanLoop = false;
    }

    public HighRollerConfig Config { get; set; }
}

public class ShowAchievementCompletedAnimation : SlotAnimation
{
    public ShowAchievementCompletedAnimation()
    {
        Duration = -1;
        Mandatory = true;
        CanLoop = false;
    }

    public Engine.Config.Achievement Achievement { get; set; }
}

public class ShowAchievementTierCompletedAnimation : SlotAnimation
{
    public ShowAchievementTierCompletedAnimation()
    {
        Duration = -1;
        Mandatory = true;
        CanLoop = false;
    }

    public AchievementGroupReward AchievementReward { get; set; }
}

public class WaitForBlockingDialog : SlotAnimation
{
    public WaitForBlockingDialog()
    {
        CanLoop = false;
        Duration = -1;
    }
}

public class ShowFreeSpinSummaryDialogAnimation : SlotAnimation
{
    public ShowFreeSpinSummaryDialogAnimation()
    {
        CanLoop = false;
        Duration = 2;
    }

    public double TotalWinnings { get; set; }
}

public class SpacerAnimation : SlotAnimation
{
    /// <summary>
    /// Only Duration comes from the argument, so UILockTime keeps whatever default SlotAnimation
    /// gives it.
    /// </summary>
    public SpacerAnimation(float time)
    {
        base.CanLoop = false;
        base.Duration = time;
    }
}

public class DoubleExpBannerAnimation : SlotAnimation
{
    public DoubleExpBannerAnimation()
    {
        base.CanLoop = false;
        base.Duration = 1.5f;
    }
}

public class ApplyStickySymbolsAnimation : SlotAnimation
{
    /// <summary>
    /// Set by the caller after construction; SpinningGameState fills its update counterpart with
    /// the active MeltingStickySymbolBuff instances.
    /// </summary>
    public List<StickySymbolBuff> Stickies;

    public ApplyStickySymbolsAnimation()
    {
        CanLoop = false;
        Mandatory = true;
        Duration = 1;
        UILockTime = 1;
    }
}

public class LockStickySymbolsAnimation : SlotAnimation
{
    public List<StickySymbolBuff> Stickies;

    public LockStickySymbolsAnimation()
    {
        CanLoop = false;
        Mandatory = true;
        Duration = 0;
        UILockTime = 0;
    }
}

public class UpdateStickySymbolsAnimation : SlotAnimation
{
    public List<StickySymbolBuff> Stickies;

    public UpdateStickySymbolsAnimation()
    {
        CanLoop = false;
        Mandatory = true;
        Duration = 1;
        UILockTime = 1;
    }
}

public class SwapSymbolAnimation : SlotAnimation
{
    public SwapSymbolAnimation(List<SymbolWithPosition> targets)
    {
        Targets = targets;
        CanLoop = false;
        // Grows by 0.2 per target on top of a 2.0 base. For example, 5 targets gives 2.0 + 0.2 × 5
        // = 3.0, and UILockTime copies it so the UI is locked for the whole swap.
        Duration = 2.0f + 0.2f * targets.Count;
        UILockTime = Duration;
    }

    public List<SymbolWithPosition> Targets { get; set; }
}

public class ShiftReelsAnimation : SlotAnimation
{
    public ShiftReelsAnimation(List<int> shifts)
    {
        Shifts = shifts;
        CanLoop = false;
        Duration = 0;
        // Duration becomes the largest absolute shift. Shifts {2, -3, 1} give 3, and an empty list
        // leaves it at 0.
        foreach(int shift in shifts)
        {
            if(System.Math.Abs(shift) > Duration)
                Duration = System.Math.Abs(shift);
        }
        UILockTime = Duration;
    }

    public List<int> Shifts { get; set; }
}

public class NoShiftReelsAnimation : SlotAnimation
{
    public NoShiftReelsAnimation()
    {
        CanLoop = false;
        Duration = 0;
        UILockTime = Duration;
    }
}

public class ShowPostWinAd : SlotAnimation
{
    public ShowPostWinAd()
    {
        CanLoop = false;
        Duration = 0;
        UILockTime = Duration;
    }
}

public class ResouceGrantAnimation : SlotAnimation
{
    /// <summary>
    /// ReelIndex and ReelPos are filled by BuildAnimations: the reel and the row within the visible
    /// window, counted from the reel's final position.
    /// </summary>
    public Resource Resource;
    public int ReelIndex;
    public int ReelPos;

    public ResouceGrantAnimation()
    {
        CanLoop = false;
        Duration = 0;
        UILockTime = 0;
    }
}

public class DelayAnimation : SlotAnimation
{
    /// <summary>
    /// With lockUI left true, the full delay is added to the spin-button lock when a list of these
    /// is summed. Passing false lets the delay play without blocking input.
    /// </summary>
    public DelayAnimation(float time, bool lockUI = true)
    {
        CanLoop = false;
        Duration = time;
        if(lockUI)
        {
            UILockTime = time;
        }
        else
        {
            UILockTime = 0.0f;
        }
    }
}

/*
 * Shows a user's credit balance in a tk2d text mesh and animates it toward each new value.
 * ListenForChanges follows one user at a time. Every credit change starts a three-second linear
 * HOTween tween on CreditValue, whose setter rewrites the text at each step. PauseUpdates holds
 * these animations back until ResumeUpdates catches up.
 */
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

/// <summary>
/// Component to consolodate display and animation of credit counting in lobby and dialogs
/// </summary>
public class CreditView : MonoBehaviour
{
    public tk2dTextMesh CreditText;

    private double credits;

    private User TrackedUser
    {
        get;
        set;
    }

    private bool PauseUpdate
    {
        get;
        set;
    }

    public double CreditValue
    {
        get
        {
            return credits;
        }
        set
        {
            credits = value;
            CreditText.text = FormatCurrency(value);
        }
    }

    /// <summary>
    /// Rounds to whole credits with group separators, for example 1234567.6 becomes "1,234,568".
    /// </summary>
    private string FormatCurrency (double amount)
    {
        return string.Format ("{0:#,###0}", amount);
    }

    /// <summary>
    /// Handles behind the scenes listeners and value setting from a user
    /// </summary>
    public void ListenForChanges (User user)
    {
        // Detaches from any previously tracked user first, so a call with null simply stops
        // tracking.
        if (TrackedUser != null)
        {
            TrackedUser.OnCreditsChanged -= new CreditsChangedDelegate (OnCreditsChanged);
            TrackedUser = null;
        }

        if (user == null)
        {
            return;
        }

        if (CreditText == null)
        {
            Debug.LogError ("Credit TextMesh not setup in CreditView");
            return;
        }

        CreditValue = user.Credits;

        TrackedUser = user;
        TrackedUser.OnCreditsChanged += new CreditsChangedDelegate (OnCreditsChanged);
    }

    public void PauseUpdates ()
    {
        PauseUpdate = true;
    }

    public void ResumeUpdates ()
    {
        PauseUpdate = false;

        // Needs a user already set by ListenForChanges. A change missed while paused animates from
        // the shown value to the current balance.
        if (TrackedUser.Credits != CreditValue)
        {
            OnCreditsChanged (CreditValue, TrackedUser.Credits);
        }
    }

    private void OnCreditsChanged (double oldValue, double newValue)
    {
        if (PauseUpdate)
        {
            return;
        }

        // HOTween finds the property by name, so renaming CreditValue breaks the animation.
        // oldValue is not needed because the tween starts from the value currently shown.
        HOTween.To (this, 3.0f, new TweenParms ().Prop ("CreditValue", new PlugDouble (newValue)).Ease (EaseType.Linear));
    }

    private void OnDestroy()
    {
        if (TrackedUser != null)
        {
            TrackedUser.OnCreditsChanged -= OnCreditsChanged;
        }
    }
}

/*
 * Shows a timed popup holding either a diamond amount or a level number, and scales a root object
 * in and out with HOTween. ShowType records which content is up. Switching from one kind to the
 * other first runs the close tween, then calls the show method again from the tween's completion
 * callback. That works because CloseAnimation resets ShowType to Nothing at once. ShowLevel also
 * queues a diamond display that Update fires when the level's shorter timer runs out, so a
 * level-up is followed by its diamond amount; otherwise Update closes the popup when HideAtTime
 * passes.
 */
using UnityEngine;
using Holoville.HOTween;
using System;

public class BetTooltip : MonoBehaviour
{
    private enum Showing
    {
        Nothing,
        Diamonds,
        Level
    }
    const int ShowDurationSeconds = 3;

    public CenteredText DiamondCenteredText;
    public CenteredText LevelCenteredText;

    public Transform ScaleFrom;
    public GameObject RootTooltip;
    public tk2dTextMesh DiamondText;
    /// <summary>
    /// Diamond display queued by ShowLevel. Update runs it once instead of closing. Hide, or a
    /// ShowDiamonds call made while a level is showing, discards it.
    /// </summary>
    private System.Action DelayedDiamondCall;
    public tk2dTextMesh LevelText;

    Showing ShowType { get; set; }
    /// <summary>
    /// Wall-clock deadline checked in Update. Every Show call pushes it forward, so repeated calls
    /// of the same kind keep the popup open.
    /// </summary>
    DateTime HideAtTime { get; set; }

    // Use this for initialization
    void Awake()
    {
        ShowType = Showing.Nothing;
    }

    public void Hide()
    {
        if (ShowType == Showing.Nothing)
        {
            return;
        }

        // Dropping the queued diamonds here keeps Update from reopening the popup after an
        // explicit hide.
        DelayedDiamondCall = null;

        CloseAnimation(null);
    }

    public void ShowDiamonds(double diamondAmount)
    {
        if (ShowType == Showing.Level)
        {
            DelayedDiamondCall = null;
            // The recursive call runs after the 0.16 s shrink. By then ShowType is Nothing, so it
            // takes the open path below.
            CloseAnimation(() =>
            {
                ShowDiamonds(diamondAmount);
            });

            return;
        }

        if (ShowType == Showing.Nothing)
        {
            ShowType = Showing.Diamonds;
            OpenAnimation();
        }
        gameObject.SetActive(true);
        
        DiamondCenteredText.gameObject.SetActive(true);
        LevelCenteredText.gameObject.SetActive(false);

        DiamondText.text = "+" + Util.CreditFormat(diamondAmount, false, false, Util.DecimalFormat.OptionalDecimals);
        DiamondCenteredText.Recenter();
        // Calls made while diamonds are already showing skip the open tween and only refresh the
        // text and this deadline.
        HideAtTime = System.DateTime.Now + TimeSpan.FromSeconds(ShowDurationSeconds);
    }

    public void ShowLevel(int level, double diamonds)
    {
        if (ShowType == Showing.Diamonds)
        {  
            CloseAnimation(() =>
            {
                ShowLevel(level, diamonds);
            });
            
            return;
        }

        if (ShowType == Showing.Nothing)
        {
            ShowType = Showing.Level;
            OpenAnimation();
        }
        
        gameObject.SetActive(true);

        DiamondCenteredText.gameObject.SetActive(false);
        LevelCenteredText.gameObject.SetActive(true);

        LevelText.text = "Level " + level;
        LevelCenteredText.Recenter();
        // One second shorter than the diamond display (2 s instead of 3 s) before the queued
        // diamonds take over.
        HideAtTime = System.DateTime.Now + TimeSpan.FromSeconds(ShowDurationSeconds - 1);

        DelayedDiamondCall = () =>
        {
            ShowDiamonds(diamonds);
        };
    }

    void Update()
    {
        if (ShowType == Showing.Nothing)
        {
            return;
        }

        if (RootTooltip == null)
        {
            return;
        }

        // If a diamond call is queued, it replaces the level view by closing and reopening with
        // diamonds, instead of hiding the popup.
        if (System.DateTime.Now >= HideAtTime)
        {
            if (DelayedDiamondCall != null)
            {
                DelayedDiamondCall();
                DelayedDiamondCall = null;
            }
            else
            {   
                CloseAnimation(null);
            }
        }
    }

    void OpenAnimation()
    {
        RootTooltip.transform.localScale = new Vector3(0, 0, 1);
        HOTween.To(RootTooltip.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)));
    }

    void CloseAnimation(System.Action onComplete)
    {
        TweenParms parms = new TweenParms().Prop("localScale", new Vector3(0, 0, 1));

        if (onComplete != null)
        {
            parms.OnComplete(() => { onComplete(); });
        }

        HOTween.To(RootTooltip.transform, 0.16f, parms);

        // Set before the tween finishes, so Update stops checking and the next Show call treats
        // the popup as closed even while it is still shrinking.
        ShowType = Showing.Nothing;
    }
}

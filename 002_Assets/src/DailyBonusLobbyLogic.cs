/*
 * Runs the lobby's daily bonus button. A coroutine counts down until the user's bonus window has
 * passed, showing the time left on the collect button or, when an ad can be watched, on a watch
 * button. When the window passes it turns the collect button green and starts a looping bounce. A
 * click on collect after the window has passed grants the bonus, saves, restarts the countdown,
 * plays the coin and flyup effects, adds any VIP share and queues follow-up dialogs. Start hooks
 * up both button clicks, and OnDestroy removes them along with the promo preload handler that
 * AttemptMultiPromo may have added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Holoville.HOTween;
using UnityEngine;

public class DailyBonusLobbyLogic : MonoBehaviour
{
    public DooberEmitter CoinEmitter;
    public tk2dUIItem CollectButton;
    public tk2dUIItem WatchButton;
    public FlyupText FlyupTextPrefab;
    public tk2dTextMesh NextBonusInText;
    public tk2dTextMesh CollectText;
    public tk2dTextMesh BonusText;

    private UILogic UI { get; set; }
    /// <summary>
    /// Holds the looping bounce tween. BuildCollectionTimer kills and clears it before each new
    /// countdown, so only one loop runs at a time.
    /// </summary>
    private Sequence CollectionButtonLoop { get; set; }

    void Start()
    {
        UI = FindObjectOfType<UILogic>();
        CollectButton.OnClick += CollectButton_OnClick;
        WatchButton.OnClick += WatchButton_OnClick;
        StartCoroutine(BuildCollectionTimer());
    }

    void OnDestroy()
    {
        CollectButton.OnClick -= CollectButton_OnClick;
        WatchButton.OnClick -= WatchButton_OnClick;
        MultiPromoConfig.Instance.OnPreloadComplete -= multiPromoConfig_OnPreloadComplete;
    }

    void CollectButton_OnClick()
    {
        var user = UserManager.Instance.User;
        // This is the same elapsed-time test the countdown uses. Clicks made before the window
        // passes do nothing, even though the gray button can still be clicked.
        if (DateTime.Now - user.LastCollection > TimeSpan.FromMinutes(user.DailyBonusMinuteDuration))
        {
            var bonus = user.CollectBonus();
            UserManager.Instance.Save(true);
            // Restarting the countdown returns the button to gray and stops the bounce. The loop
            // reads LastCollection each tick, so the new countdown follows whatever value it now
            // holds.
            StartCoroutine(BuildCollectionTimer());
            if (bonus != null)
            {
                SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
                StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "dailyBonus", bonus.Count);
                StatsManager.Instance.LogEvent("collectDailyBonus", new Dictionary<string, object>{{ "playerLevel", user.Level.LevelNum.ToString() }, { "credits", bonus.Count.ToString() }}, false, 0, true);
                CoinEmitter.Emit(60, 3f, Rect.MinMaxRect(-50, 100, 50, 40));
                var creditBuff = user.DailyBonusCreditBuff;
                // The first flyup shows the bonus without the user's credit buff, which gets its
                // own flyup. Example: bonus.Count 1000 and DailyBonusCreditBuff 200 give "+800
                // Credits".
                var collectCredit = bonus.Count - creditBuff;
                var flyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
                flyup.Fire("+" + collectCredit + " Credits", new Vector3(240.0954f, -164.8704f, 412f));
                if (VIPPurchaseDialog.CanShow())
                {
                    var config = PlatformConstants.GetConfig<VIPConfig>();
                    var vipTier = config.Tiers[VIPUserEx.CalculateVIPTier(user, config.Tiers)];
                    // The VIP extra is a rounded share of the unbuffed amount, added to credits
                    // and saved by itself. Example: 800 at DailyBonusPercent 0.25 adds 200 and
                    // raises creditBuff from 200 to 400, so the flyup reads "+400 Bonus".
                    var change = Math.Round(collectCredit * vipTier.DailyBonusPercent);
                    user.Credits += change;
                    UserManager.Instance.Save(true);
                    creditBuff += change;
                }
                if (creditBuff > 0)
                {
                    var vipFlyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
                    vipFlyup.Fire("+" + creditBuff + " Bonus", new Vector3(240.0954f, -140f, 412f));
                }
                // Subtracting bonus.Count leaves this bonus out of the balance test, so the
                // collection alone cannot lift the user over LowBalanceThreshold0 and cost them
                // the win points.
                if (user.Credits - bonus.Count < user.Level.LowBalanceThreshold0)
                {
                    user.GrantWinPoints(user.Level.WinPointsOnCollect);
                }
                IncentiveManager.Instance.FlushAndCreateDailyBonusIncentive();
                UserManager.Instance.SetQuestResource("Daily_Bonus_Collected", 1, true);
                // Invoke finds the method by its name string, so renaming PostCollectionVideo
                // silently stops the post-collection ad offer. The 3 second delay lets the coins
                // and flyups play first.
                Invoke("PostCollectionVideo", 3f);
                if (MultiPromoConfig.Instance.Loaded)
                {
                    AttemptMultiPromo();
                }
            }
        }
    }

    void WatchButton_OnClick()
    {
        var uiToEarn = UI.DialogManager.CreateDialog<WatchToEarnDialog>("WatchToEarnDialog");
        uiToEarn.Init("lobby", true);
        UI.DialogManager.Queue(uiToEarn);
    }

    private IEnumerator BuildCollectionTimer()
    {
        CollectButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_gray");
        NextBonusInText.gameObject.SetActive(true);
        CollectText.gameObject.SetActive(false);
        BonusText.gameObject.SetActive(false);
        if (CollectionButtonLoop != null)
        {
            CollectionButtonLoop.Kill();
            CollectionButtonLoop = null;
            // Killing the loop can stop it in the middle of a bounce, so scale and position are
            // reset to their resting values.
            CollectButton.transform.localScale = Vector3.one;
            CollectButton.transform.localPosition = new Vector3(5.443512f, -6.63501f, 0f);
        }
        var user = UserManager.Instance.User;

        // Ticks once a second while the window is open. If the window has already passed, the body
        // never runs and the button goes straight to the ready state.
        while (DateTime.Now - user.LastCollection < TimeSpan.FromMinutes(user.DailyBonusMinuteDuration))
        {
            var remaining = TimeSpan.FromMinutes(user.DailyBonusMinuteDuration) - (DateTime.Now - user.LastCollection);
            // Ad eligibility is rechecked every tick, so the watch and collect buttons can swap
            // while the countdown runs.
            var ShowWatchButton = AdManager.Instance.EligableForWatchToEarn() && AdManager.Instance.HasFullScreenAdReady;

            if (ShowWatchButton)
            {
                WatchButton.gameObject.SetActive(true);
                CollectButton.gameObject.SetActive(false);
                // Shows hours, minutes and seconds. Example: 1 h 5 min 9 s remaining reads
                // 1:05:09.
                WatchButton.GetComponentInChildren<tk2dTextMesh>().text = string.Format("{0}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
                WatchButton.GetComponentInChildren<tk2dTextMesh>().Commit();
            }
            else
            {
                WatchButton.gameObject.SetActive(false);
                CollectButton.gameObject.SetActive(true);
                CollectButton.GetComponentInChildren<tk2dTextMesh>().text = string.Format("{0}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
                CollectButton.GetComponentInChildren<tk2dTextMesh>().Commit();
            }
            
            yield return new WaitForSeconds(1f);
        }

        WatchButton.gameObject.SetActive(false);
        CollectButton.gameObject.SetActive(true);

        // Loops(-1) repeats forever. Each cycle is a relative 15 unit rise over 0.3 s, a 15 unit
        // bouncing fall over 0.5 s and a 1 s pause, so it ends where it began and the button never
        // drifts.
        CollectionButtonLoop = new Sequence(new SequenceParms().Loops(-1));
        CollectionButtonLoop.Append(HOTween.To(CollectButton.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0f, 15f, 0f), true).Ease(EaseType.EaseOutQuad)));
        CollectionButtonLoop.Append(HOTween.To(CollectButton.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0f, -15f, 0f), true).Ease(EaseType.EaseOutBounce)));
        CollectionButtonLoop.AppendInterval(1f);
        CollectionButtonLoop.Play();
        CollectButton.GetComponentInChildren<tk2dTextMesh>().text = string.Empty;
        CollectButton.GetComponentInChildren<tk2dTextMesh>().Commit();
        CollectButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_green");
        NextBonusInText.gameObject.SetActive(false);
        CollectText.gameObject.SetActive(true);
        BonusText.gameObject.SetActive(true);
        yield return null;
    }

    /// <summary>
    /// Shows the promo at once if its assets are preloaded; otherwise it waits for the preload
    /// event. OnDestroy removes that handler if the lobby goes away first.
    /// </summary>
    private void AttemptMultiPromo()
    {
        if (MultiPromoConfig.Instance.Preloaded)
        {
            DisplayMultiPromoDialog();
        }
        else
        {
            MultiPromoConfig.Instance.OnPreloadComplete += multiPromoConfig_OnPreloadComplete;
        }
    }

    void multiPromoConfig_OnPreloadComplete()
    {
        DisplayMultiPromoDialog();
    }

    private void DisplayMultiPromoDialog()
    {
        var multiPromo = UI.DialogManager.CreateDialog<MultiPromoDialog>("MultiPromoDialog");
        UI.DialogManager.Queue(multiPromo);
    }

    public void PostCollectionVideo()
    {
        if (AdManager.Instance.EligableForWatchToEarn() && AdManager.Instance.HasFullScreenAdReady)
        {
            var uiToEarn = UI.DialogManager.CreateDialog<WatchToEarnDialog>("WatchToEarnDialog");
            uiToEarn.Init("afterCollect", false);
            UI.DialogManager.Queue(uiToEarn);
        }
    }
}

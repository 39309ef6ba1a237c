/*
 * Builds the lobby at start from the user's last bundle config: one page per layout, laid side by
 * side in a scrolling container, with card clicks passed on to slot transitions. A coroutine
 * counts down to the daily bonus. While it waits, it swaps in the ad-reward button whenever an ad
 * can be shown. Once a spin is allowed, the bonus button bounces until the wheel is opened, spun
 * and closed. Page buttons tween the container by one page width, and a once-a-second timer drives
 * the shimmer, card shine and gifting/VIP effects.
 */
using Engine;
using Engine.Machine;
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LobbyOrthoLogic : LobbyBaseBehaviour
{
    public LobbyCarousel Carousel;
    public tk2dUIItem NextPageButton;
    public tk2dUIItem PrevPageButton;
    public tk2dUIItem DailyBonusButton;
    public tk2dUIItem WatchToEarnButton;
    public tk2dUIItem MenuButton;

    public LobbyPage LobbyPagePrefab;
    public Transform PageContainer;
    public tk2dUIScrollableArea ScrollArea;

    public CreditView CreditView;
    public LevelView LevelView;

    public LobbyWheel LobbyWheelPrefab;
    public Transform WheelContainer;
    public GameObject UIContainer;

    public tk2dTextMesh DailyBonusText;
    public tk2dTextMesh WatchToEarnTimerText;
    public tk2dSprite DailyBonusImage;

    public AudioClip Music;

    public GameObject DailyBonusVFX;
    public GameObject BackgroundShimmerVFX;
    public GameObject GiftingVFX;
    public GameObject VIPVFX;

    public override tk2dUIScrollableArea BaseScrollArea { get { return ScrollArea; } }

    AudioSource BackgroundMusic { get; set; }

    List<LobbyLayoutConfig> Layouts { get; set; }
    int CurrentPageIndex { get; set; }
    LobbyPage[] AllPages { get; set; }
    /// <summary>
    /// Set while a page tween runs, so a second click can't start another tween before the
    /// container has settled on a page boundary.
    /// </summary>
    bool AnimatingPage { get; set; }

    LobbyWheel WheelInstance { get; set; }
    LobbyDailyBonusWheelMachine WheelMachine { get; set; }

    /// <summary>
    /// World-space width of one page; it also sets the page spacing, the step for page tweens and
    /// the scroll content length.
    /// </summary>
    float PageUnitWidth { get; set; }
    tk2dCamera TK2DCamera { get; set; }
    UILogic UI { get; set; }
    Sequence DailyBonusBounce { get; set; }
    /// <summary>
    /// Counts calls to UpdateLobbyVFX; every effect picks its slot from this count modulo its own
    /// period.
    /// </summary>
    int VFXTick { get; set; }
    GameObject[] VFXShimmerPool { get; set; }

    public override void Start()
    {
        base.Start();

        UI = FindObjectOfType<UILogic>();
        Layouts = UserManager.Instance.User.LastBundleConfig.LobbyLayouts;

        TK2DCamera = Camera.main.GetComponent<tk2dCamera>();
        // Native width divided by orthographic size: for example 1024 / 8 gives 128 units per
        // page.
        PageUnitWidth = TK2DCamera.nativeResolutionWidth / TK2DCamera.CameraSettings.orthographicSize;

        InitProgressives();

        AllPages = new LobbyPage[Layouts.Count];

        for (int i = 0; i < Layouts.Count; i++)
        {
            var page = Instantiate(LobbyPagePrefab);
            page.transform.parent = PageContainer;
            page.Populate(Layouts[i]);
            // Page i sits at x = i * PageUnitWidth, so with a width of 128 the third page (i = 2)
            // sits at 256.
            page.transform.localPosition = new Vector3(i * PageUnitWidth, 0, 0);
            page.OnCardClick += OnCardClick;
            AllPages[i] = page;
        }

        ScrollArea.ContentLength = Layouts.Count * PageUnitWidth;
        // With four layouts the interval is 0.25, one step per page.
        ScrollButtonInterval = 1f / Layouts.Count; // only tab through each page, not each carousel item

        // Created before the timer coroutine starts, because StartCoroutine runs the coroutine up
        // to its first yield at once and that step calls WheelMachine.CanSpin.
        WheelMachine = new LobbyDailyBonusWheelMachine(Engine.GameConfig.Instance.WheelRewards, Engine.GameConfig.Instance.WheelRewardPayouts, null, UserManager.Instance.User);

        StartCoroutine(UpdateDailyBonusTimer());

        if (Music != null)
        {
            BackgroundMusic = SlotsAudioManager.Instance.Loop(Music, 1.0f, 0.0f, 5.0f, null);

            // Muting sets the volume to zero instead of stopping the loop, so OnMusicToggled can
            // restore it without restarting the clip.
            if (UserManager.Instance.User.MuteMusic && BackgroundMusic)
            {
                BackgroundMusic.volume = 0.0f;
            }
        }

        if (CreditView != null)
        {
            CreditView.ListenForChanges(UserManager.Instance.User);
        }

        if (LevelView != null)
        {
            LevelView.ListenForChanges(UserManager.Instance.User);
        }

        if (DailyBonusButton != null)
        {
            DailyBonusButton.OnClick += DailyBonusButton_OnClick;
        }

        if (NextPageButton != null)
        {
            NextPageButton.OnClick += NextPageButton_OnClick;
        }

        if (PrevPageButton != null)
        {
            PrevPageButton.OnClick += PrevPageButton_OnClick;
        }

        if (Carousel != null)
        {
            Carousel.Populate(UserManager.Instance.User.LastBundleConfig.LobbyCarouselItems);
        }

        if (MenuButton != null)
        {
            MenuButton.OnClick += OnMenuButtonClick;
        }

        if (WatchToEarnButton != null)
        {
            WatchToEarnButton.OnClick += OnWatchToEarnClick;
        }

        if (BackgroundShimmerVFX != null)
        {
            // A ring of six shimmer instances, all starting inactive; UpdateLobbyVFX places them
            // and switches them on one per tick.
            VFXShimmerPool = new GameObject[6];
            for (int i = 0; i < VFXShimmerPool.Length; i++)
            {
                var shimmerEffect = (GameObject)Instantiate(BackgroundShimmerVFX);
                shimmerEffect.SetActive(false);
                VFXShimmerPool[i] = shimmerEffect;
            }

            // Scheduled only when the pool exists, since UpdateLobbyVFX indexes VFXShimmerPool;
            // the first call comes after one second, then one every second.
            InvokeRepeating("UpdateLobbyVFX", 1.0f, 1.0f);
        }
    }

    /// <summary>
    /// Reads the saved mute flag and sets the volume to 0 or 1; does nothing when no music was
    /// started.
    /// </summary>
    void OnMusicToggled()
    {
        if (BackgroundMusic == null)
        {
            return;
        }

        if (UserManager.Instance.User.MuteMusic)
        {
            BackgroundMusic.volume = 0.0f;
        }
        else
        {
            BackgroundMusic.volume = 1.0f;
        }
    }

    void OnWatchToEarnClick()
    {
        var watch = UI.DialogManager.CreateDialog<WatchToEarnDialog>("WatchToEarnDialog");
        watch.Init("lobby", true);
        UI.DialogManager.Queue(watch, false);
    }

    void OnMenuButtonClick()
    {
        StatsManager.Instance.QuickEvent("optionsClick", false);

        var menu = UI.OpenMenu("lobby");
        // Subscribed on the menu instance this call returns, so each opened menu reports its own
        // sound changes.
        menu.OnSoundSettingsChanged += OnMusicToggled;
    }

    void InitProgressives()
    {
        PersistedLogicManager.Instance.SetMachineFilter(string.Empty);

        // Only under experiment value 1: jackpot reset logic starts when progressive configs exist
        // and is suspended otherwise; under any other value neither call is made.
        if (UserManager.Instance.GetExperiment("Progressive") == 1)
        {
            if (GameConfig.Instance.ProgressiveJackpotConfigs.Count > 0)
            {
                PersistedLogicManager.Instance.StartJackpotResetLogic();
            }
            else
            {
                PersistedLogicManager.Instance.SuspendJackpotResetLogic();
            }
        }
    }

    /// <summary>
    /// The button must exist, the user must be eligible and a full-screen ad must be loaded; the
    /// timer rechecks all three every second.
    /// </summary>
    bool CanShowWatchToEarn()
    {
        return WatchToEarnButton != null &&
            AdManager.Instance.EligableForWatchToEarn() &&
            AdManager.Instance.HasFullScreenAdReady;
    }

    IEnumerator UpdateDailyBonusTimer()
    {
        User user = UserManager.Instance.User;
        // The ready time is computed once per run of the coroutine, so it is refreshed only when
        // the coroutine restarts after a spin.
        var readyTime = user.LastCollection + TimeSpan.FromMinutes(user.DailyBonusMinuteDuration);
        // A restart after a spin must stop the old endless bounce and hide the ready effect before
        // counting down again.
        if (DailyBonusBounce != null)
        {
            DailyBonusBounce.Kill();
            DailyBonusBounce = null;
        }

        if (DailyBonusVFX != null)
        {
            DailyBonusVFX.SetActive(false);
        }

        while (!WheelMachine.CanSpin())
        {
            var remaining = readyTime - DateTime.Now;
            // Example: 1 h 5 min 3 s left gives "1:05:03".
            var timerText = string.Format("{0}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);

            var timer = DailyBonusText;
            var canShowWatchToEarn = CanShowWatchToEarn();

            if (WatchToEarnButton != null)
            {
                WatchToEarnButton.gameObject.SetActive(canShowWatchToEarn);
            }
            // Exactly one of the two buttons shows while waiting: the ad button when an ad can be
            // shown, otherwise the bonus button.
            DailyBonusButton.gameObject.SetActive(!canShowWatchToEarn);

            if (canShowWatchToEarn && WatchToEarnButton != null && WatchToEarnTimerText != null)
            {
                // The countdown goes on the ad button's own text when that button is the visible
                // one, otherwise on the bonus text.
                timer = WatchToEarnTimerText;
            }

            timer.text = timerText;

            yield return new WaitForSeconds(1);
        }

        // Loops(-1) repeats forever; the relative moves of +1 and -1 on y cancel, so each cycle
        // ends at the rest position before a one-second pause.
        DailyBonusBounce = new Sequence(new SequenceParms().Loops(-1));
        DailyBonusBounce.Append(HOTween.To(DailyBonusImage.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, 1, 0), true).Ease(EaseType.EaseOutQuad)));
        DailyBonusBounce.Append(HOTween.To(DailyBonusImage.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, -1, 0), true).Ease(EaseType.EaseOutBounce)));
        DailyBonusBounce.AppendInterval(1);
        DailyBonusBounce.Play();

        if (DailyBonusVFX != null)
        {
            DailyBonusVFX.SetActive(true);
        }

        DailyBonusButton.gameObject.SetActive(true);
        if (WatchToEarnButton != null)
        {
            WatchToEarnButton.gameObject.SetActive(false);
        }
        DailyBonusText.text = "Ready";
    }

    /// <summary>
    /// Clicks are ignored until a spin is allowed. The wheel is created and wired only on first
    /// open and is just shown after that, so its handlers are added once.
    /// </summary>
    void DailyBonusButton_OnClick()
    {
        if (!WheelMachine.CanSpin())
        {
            return;
        }

        if (WheelInstance == null)
        {
            WheelInstance = Instantiate(LobbyWheelPrefab);
            WheelInstance.transform.SetParent(WheelContainer.transform, false);
            WheelInstance.UpdatePayouts(WheelMachine.GetPayoutMap());

            if (WheelInstance.CreditView != null)
            {
                WheelInstance.CreditView.ListenForChanges(UserManager.Instance.User);
            }

            WheelInstance.OnSpinClick += OnWheelSpinClick;
            WheelInstance.BackToLobbyButton.OnClick += OnBackToLobbyClick;
        }

        if (UIContainer != null)
        {
            // The lobby UI is hidden while the wheel is up; OnBackToLobbyClick reverses both
            // steps.
            UIContainer.SetActive(false);
        }

        WheelInstance.gameObject.SetActive(true);
    }

    void OnBackToLobbyClick()
    {
        if (UIContainer != null)
        {
            UIContainer.SetActive(true);
        }

        WheelInstance.gameObject.SetActive(false);
    }

    void OnWheelSpinClick(LobbyWheel wheel)
    {
        // Clicks during a spin are dropped.
        if (!wheel.IsIdle)
        {
            return;
        }

        if (WheelInstance.CreditView != null)
        {
            // Paused before the result is applied, so the wheel's credit display doesn't show the
            // win before the wheel stops; SpinWheel resumes it.
            WheelInstance.CreditView.PauseUpdates();
        }

        var result = WheelMachine.Spin();
        if (result == null)
        {
            if (WheelInstance.CreditView != null)
            {
                WheelInstance.CreditView.ResumeUpdates();
            }
            return;
        }

        StatsManager.Instance.QuickEvent("collectDailyBonus", false);

        IncentiveManager.Instance.FlushAndCreateDailyBonusIncentive();
        UserManager.Instance.User.Stats.TrackInflow("wheel", result.CreditGain);
        StartCoroutine(SpinWheel(WheelInstance, result));
        // Restarting the timer puts the bonus button back into countdown mode with the bounce
        // stopped.
        StartCoroutine(UpdateDailyBonusTimer());
    }

    /// <summary>
    /// Waits out the start phase, tells the wheel which reward to land on and waits until it is
    /// idle. It then shows the new credits after two seconds and returns to the lobby four seconds
    /// later.
    /// </summary>
    IEnumerator SpinWheel(LobbyWheel wheel, LobbyWheelResult result)
    {
        WheelInstance.StartSpin();

        while (wheel.IsStarting)
        {
            yield return null;
        }

        wheel.StopAtReward(result.WheelReward.RewardType);

        while (!wheel.IsIdle)
        {
            yield return null;
        }

        yield return new WaitForSeconds(2);

        if (wheel.CreditView != null)
        {
            wheel.CreditView.ResumeUpdates();
        }

        yield return new WaitForSeconds(4);

        OnBackToLobbyClick();
    }

    void OnCardClick(LobbyCard card)
    {
        // Cards without a bundle open nothing.
        if (card.Bundle != null)
        {
            TransitionToSlot(card.Bundle, (DownloadableLobbyCard)card);
        }
    }

    public override void ShowPromoImage(CrossPromotion promo, Texture2D texture)
    {
        if (Carousel != null)
        {
            Carousel.SetCrossPromoImage(promo, texture);
            Carousel.OnCrossPromoClick += (CrossPromotion p) => { TriggerCrossPromo(p); };
        }
    }

    void PrevPageButton_OnClick()
    {
        // Allowed only when the container is at least one page left of the origin, so a previous
        // page exists; the tween moves it by +PageUnitWidth from where it is.
        if (PageContainer.position.x <= -PageUnitWidth && !AnimatingPage)
        {
            AnimatingPage = true;
            HOTween.To(PageContainer, 0.2f, new TweenParms().Ease(EaseType.EaseOutQuad).Prop("position", new Vector3(PageUnitWidth, 0), true).OnComplete(delegate(TweenEvent t) {
                AnimatingPage = false;
            }));
        }
    }

    void NextPageButton_OnClick()
    {
        // With three pages of width 128 the limit is -256, so clicks move x from 0 to -128 to -256
        // and then stop.
        if (PageContainer.position.x > -PageUnitWidth * (Layouts.Count - 1) && !AnimatingPage)
        {
            AnimatingPage = true;
            HOTween.To(PageContainer, 0.2f, new TweenParms().Ease(EaseType.EaseOutQuad).Prop("position", new Vector3(-PageUnitWidth, 0), true).OnComplete(delegate(TweenEvent t) {
                AnimatingPage = false;
            }));
        }
    }

    void UpdateLobbyVFX()
    {
        // Shimmer
        {
            // The index cycles through the pool, and the next instance is switched off each tick,
            // so every instance is off for a tick before it is placed and switched on again.
            var index = VFXTick % VFXShimmerPool.Length;
            var nextIndex = (index + 1) % VFXShimmerPool.Length;
            // x moves in steps of a fifth of a page: with PageUnitWidth 128 the step is 25, and
            // tick 7 puts the effect at x = 7 * 25 = 175; positions repeat after 25 ticks.
            var jumpOffset = (int)(PageUnitWidth / 5);
            var current = VFXTick % jumpOffset;

            var effect = VFXShimmerPool[index];
            var pos = effect.transform.position;
            pos.x = current * jumpOffset;
            effect.transform.position = pos;
            effect.SetActive(true);

            effect = VFXShimmerPool[nextIndex];
            effect.SetActive(false);
        }

        // Shine
        {
            // One page shines per tick, visiting the pages in turn.
            int pageIndex = VFXTick % AllPages.Length;
            if (AllPages[pageIndex] != null)
            {
                AllPages[pageIndex].ShineRandom();
            }
        }

        // Gifting/VIP
        if (GiftingVFX != null)
        {
            // Gifting is on at ticks 0 and 1 of every nine and VIP, offset by three, at ticks 6
            // and 7, so the two-second bursts never overlap.
            GiftingVFX.SetActive((VFXTick % 9) < 2);
        }
        if (VIPVFX != null)
        {
            VIPVFX.SetActive(((VFXTick + 3) % 9) < 2);
        }

        VFXTick++;
    }
}

/*
 * Builds and runs the lobby map screen. Start calls SetupUI, which lays out machine cards, level
 * dots and lobby-switch buttons along a horizontal strip taken from the user's bundle config, then
 * stretches the background to the strip's width. Switching lobby runs LoadLobby, which puts the
 * background prefab into the static LobbyBG, stores the new CurrentLobby and reloads the scene, so
 * the next Start and SetupUI rebuild the map from those values. While a remote background
 * downloads, Loader is non-null and Update copies its progress onto the buttons' bars. A machine
 * level bar tweens experience and glow alpha with HOTween, and a small button class raises a click
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class LobbyLogic : LobbyBaseBehaviour
{
    public LobbyLevelUI LevelUI;
    public List<MapCard> Cards;
    public MapCard MapCardPrefab;
    public MapDot MapDotPrefab;

    public GameObject MapContent;
    public GameObject MapBG;

    public tk2dUIScrollableArea MapScroll;
    public tk2dUIItem CrossPromoSprite;

    public tk2dUIItem MenuButton;
    public tk2dUIItem MuteButton;

    public tk2dSprite MuteOnSprite;
    public tk2dSprite MuteOffSprite;

    public CreditView CreditView;

    public GameObject ModalBG;
    public tk2dSpriteCollectionData LobbySpriteData;

    public tk2dTextMesh CreditsText;
    public tk2dUIItem NextLobbyButton, LastLobbyButton;

    public override tk2dUIScrollableArea BaseScrollArea
    {
        get { return MapScroll; }
    }

    public AudioSource Music;
    public AudioClip WelcomeAudio, BonusReadyAudio;

    /// <summary>
    /// Sprite collection used to look up card sprites by machine name; SetupUI drops any bundle
    /// without a sprite here, so it must be set before the lobby starts.
    /// </summary>
    public static tk2dSpriteCollectionData LobbyCardData;
    public tk2dSpriteCollectionData BGData;

    /// <summary>
    /// Static so the background prefab chosen by LoadLobby survives the scene reload and is
    /// instantiated by the next SetupUI.
    /// </summary>
    public static GameObject LobbyBG = null;
    protected GameObject LobbyBGInstance = null;

    public UserModNotif ModNotif;

    private UILogic UI;

    public override void Start()
    {
        base.Start();

        // The lobby draws with its own camera, so the shared UI camera is switched off while it is
        // shown.
        UI = FindObjectOfType<UILogic>();
        UI.Camera.gameObject.SetActive(false);
        GameStateMachine.Instance.Lobby = this;

        // A failure while building the map is logged and Start carries on with audio, jackpot and
        // ad setup.
        try
        {
            SetupUI();
            UserManager.Instance.ResetBonuses();
            UserManager.Instance.Save(true);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        // Plays the welcome clip when less than DailyBonusMinuteDuration minutes have passed since
        // LastCollection, otherwise the bonus-ready clip; e.g. with a 60-minute duration and a
        // collection 20 minutes ago, WelcomeAudio plays.
        if (!AdManager.Instance.LoadedLobbyOnce && UserManager.Instance.User.Exp > 0)
        {
            if (DateTime.Now - UserManager.Instance.User.LastCollection < TimeSpan.FromMinutes(UserManager.Instance.User.DailyBonusMinuteDuration))
                SlotsAudioManager.Instance.Play(WelcomeAudio);
            else
                SlotsAudioManager.Instance.Play(BonusReadyAudio);
        }

        // Mute music if its disabled.
        if (Music != null)
        {
            // Mute music in the lobby if needed.
            if (UserManager.Instance.User.MuteMusic)
            {
                Music.volume = 0;
            }
            else
            {
                Music.volume = 1;
            }
        }

        // Filter all machines for persistence purposes, but leave the persisted WJs
        PersistedLogicManager.Instance.SetMachineFilter(string.Empty);

        // Start or Stop the jackpot fluctuation logic
        if (UserManager.Instance.GetExperiment("Progressive") == 1)
        {
            // Jackpot reset logic runs only when the "Progressive" experiment is 1 and at least
            // one progressive jackpot config exists; with the experiment off, neither call is
            // made.
            if (GameConfig.Instance.ProgressiveJackpotConfigs.Count > 0)
            {
                PersistedLogicManager.Instance.StartJackpotResetLogic();
            }
            else
            {
                PersistedLogicManager.Instance.SuspendJackpotResetLogic();
            }
        }

        // preload ads while in lobby
        AdManager.Instance.PreloadAds();

        // A non-empty LatestMachine means a machine was loaded earlier, so its leftover assets are
        // collected and unloaded here.
        if (!string.IsNullOrEmpty(SlotLoader.LatestMachine))
        {
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Sets the lobby background's AudioSource and Music to the same volume: 0 when music is muted
    /// or on WebGL, otherwise 1. It returns early when no custom background was instantiated, so
    /// Music is then left as Start set it.
    /// </summary>
    void UpdateLobbyMusicVolume()
    {
        if (LobbyBGInstance == null)
            return;
        AudioSource audio = LobbyBGInstance.GetComponent<AudioSource>();

        // Mute music in the lobby if needed.
        float volume = 1;
        if (UserManager.Instance.User.MuteMusic || UnityEngine.Application.platform == RuntimePlatform.WebGLPlayer)
        {
            volume = 0;
        }

        if (audio != null)
            audio.volume = volume;

        if (Music != null)
            Music.volume = volume;
    }

    private void UpdateTournamentSettings()
    {
        // Flips only the sound mute flag; the music flag and the mute button are left as they are.
        UserManager.Instance.User.MuteSound = !UserManager.Instance.User.MuteSound;
    }

    public override void Update()
    {
        base.Update();
        // Loader is non-null only while a remote lobby background downloads, and the same progress
        // goes to whichever of the two buttons exist.
        if (Loader != null && Loader.Request != null)
        {
            tk2dUIProgressBar pb = null;
            if (NextButtonInstance != null)
            {
                pb = NextButtonInstance.GetComponentInChildren<tk2dUIProgressBar>();
                if (pb != null)
                    pb.Value = Loader.Request.progress;
            }
            if (LastButtonInstance != null)
            {
                pb = LastButtonInstance.GetComponentInChildren<tk2dUIProgressBar>();
                if (pb != null)
                    pb.Value = Loader.Request.progress;
            }
        }

        // Runs each frame so queued user actions fire while the lobby is open.
        UserManager.Instance.CheckAndRunDelayedActions();
    }

    public override void ShowUserMod(UserMod userMod)
    {
        // Commit is needed so the text mesh rebuilds with the new message before the notification
        // is shown over the modal background.
        this.ModNotif.Text.text = userMod.Message;
        this.ModNotif.Text.Commit();
        this.ModNotif.gameObject.SetActive(true);
        this.ModalBG.SetActive(true);
    }

    public override void OnAssetBundleLoadError()
    {
        base.OnAssetBundleLoadError();
        UILogic UI = (UILogic)FindObjectOfType(typeof(UILogic));
        var dialog = UI.DialogManager.CreateDialog<NetworkIssuesDialog>("NetworkIssuesDialog");
        UI.DialogManager.Queue(dialog);
    }

    /// <summary>
    /// Wraps the downloaded texture in a one-sprite collection named "Image", anchored at the
    /// texture's centre, so the promo sprite can show it; a click then triggers this promo.
    /// </summary>
    public override void ShowPromoImage(CrossPromotion promo, Texture2D image)
    {
        var spriteData = tk2dSpriteCollectionData.CreateFromTexture(
            image, tk2dSpriteCollectionSize.Default(),
            new[]        { "Image" },
            new[]        { new Rect(0, 0, image.width, image.height) },
            new[]        { new Vector2(image.width / 2f, image.height / 2f) }
        );
        CrossPromoSprite.GetComponent<tk2dSprite>().SetSprite(spriteData, "Image");
        CrossPromoSprite.gameObject.SetActive(true);
        CrossPromoSprite.OnClick += () => this.TriggerCrossPromo(promo);
    }

    /// <summary>
    /// Lays out the map left to right with a running x: dots for levels without a bundle, 250-wide
    /// slots for cards, then the lobby buttons. Event handlers are hooked here and removed in
    /// OnDisable.
    /// </summary>
    private void SetupUI()
    {
        if (CreditView != null)
        {
            CreditView.ListenForChanges(UserManager.Instance.User);
        }

        int lobbyLevel = UserManager.Instance.User.CurrentLobby;

        Debug.Log("LOBBY LEVEL: " + lobbyLevel);

        // Keeps only bundles that have a card sprite and a lobby above 0, ordered by level, so
        // each lobby's first entry is the lowest level that opens it.
        var bundles = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"))
                                                .FindAll(b => LobbyCardData.GetSpriteIdByName(b.Name, -1) != -1 && b.Lobby > 0)
                                                .OrderBy(b => b.Level)
                                                .ToArray();

        var lobbyConfig = UserManager.Instance.User.LastBundleConfig.GetLobbyConfig(lobbyLevel);

        // Example: with the user in lobby 2, whose first bundle is level 10, and lobby 3 starting
        // at level 20, the map spans levels 10 to 20. A missing current lobby falls back to the
        // first bundle and a missing next lobby to the last; if no bundle passes the filter, the
        // indexing below throws and Start's catch logs it.
        int curLobbyIndex = Array.FindIndex(bundles, b => b.Lobby == lobbyLevel);
        int nextLobbyIndex = Array.FindIndex(bundles, b => b.Lobby == lobbyLevel + 1);
        if (curLobbyIndex < 0) curLobbyIndex = 0;
        if (nextLobbyIndex < 0) nextLobbyIndex = bundles.Length - 1;

        int firstLevel = bundles[curLobbyIndex].Level;

        if (firstLevel < 1)
            firstLevel = 1;

        // The range is also capped at the highest configured level number.
        int lastLevel = Math.Min(bundles[nextLobbyIndex].Level, GameConfig.Instance.Levels[GameConfig.Instance.Levels.Count - 1].LevelNum);

        // A next lobby exists only when the chosen end bundle belongs to another, non-zero lobby.
        // In that case the last level is dropped, so the next lobby's first card is replaced by
        // the next button.
        bool canAccessNextLobby = !(bundles[nextLobbyIndex].Lobby == lobbyLevel || bundles[nextLobbyIndex].Lobby == 0);
        // The previous lobby is reachable only if bundles of lower levels come before the current
        // lobby's first one.
        bool canAccessLastLobby = curLobbyIndex > 0;

        if (canAccessNextLobby)
        {
            lastLevel--;
        }

        var cardColors = UserManager.Instance.User.LastBundleConfig.LobbyCardColors;

        float x = 330f;
        for (int level = firstLevel; level <= lastLevel; level++)
        {
            // A level with no bundle becomes a small dot; a level with a bundle becomes a card.
            var bundle = bundles.FirstOrDefault(b => b.Level == level);

            if (bundle == null)
            {
                MapDot instance = Instantiate(MapDotPrefab, Vector3.zero, Quaternion.identity) as MapDot;
                instance.Level = level;
                instance.transform.parent = MapContent.transform;
                // Dots follow a sine wave with a 20-level period: level 10 gives sin(π/2) = 1, so
                // y = 100, and level 20 gives sin(3π/2) = -1, so y = -100. Steps are 20 after
                // levels ending in 8 or 1 and 15 otherwise.
                instance.transform.localPosition = new Vector3(x, 100f * Mathf.Sin(Mathf.PI * level / 10f - Mathf.PI / 2), 0);
                if (level % 10 == 8 || level % 10 == 1)
                {
                    x += 20f;
                }
                else
                {
                    x += 15f;
                }
            }
            else
            {
                // A "ComingSoon" bundle becomes a plain sprite scaled by 10 in a 250-wide slot; it
                // isn't added to Cards, so it gets no play handler.
                if (bundle.Name == "ComingSoon")
                {
                    x += 125f;
                    GameObject instance = new GameObject();
                    instance.name = bundle.Name;

                    instance.transform.parent = MapContent.transform;
                    instance.transform.localPosition = new Vector3(x, 0f, 0f);

                    var spriteComponent = instance.AddComponent<tk2dSprite>();

                    if (LobbyCardData.GetSpriteIdByName(bundle.Name, -1) != -1)
                    {
                        spriteComponent.SetSprite(LobbyCardData, bundle.Name);

                    }
                    spriteComponent.scale = new Vector3(10f, 10f, 10f);

                    x += 125;
                }
                else
                {
                    // Half the slot width goes before the card and half after, so each card is
                    // centred in a 250-wide slot.
                    x += 125f;
                    MapCard instance = Instantiate(MapCardPrefab, Vector3.zero, Quaternion.identity) as MapCard;
                    instance.transform.parent = MapContent.transform;
                    instance.transform.localPosition = new Vector3(x, 0f, 0f);

                    instance.DescriptionText.text = bundle.Description;
                    instance.DescriptionText.Commit();
                    instance.LoadType = bundle.LoadType;
                    instance.MachineName = bundle.Name;

                    Cards.Add(instance);

                    string spriteName = bundle.Name;
                    {
                        // A progressive machine hides the description text and shows
                        // ProgressiveBackground; for any other machine that background is switched
                        // off.
                        bool isProgressive = GameLogic.IsMachineProgressive(bundle.Name);

                        if (isProgressive)
                        {
                            instance.IsProgressive = true;
                            instance.DescriptionText.gameObject.SetActive(false);
                        }

                        if (isProgressive && LobbyCardData.GetSpriteIdByName(spriteName, -1) != -1)
                        {
                            instance.HeaderSprite.SetSprite(LobbyCardData, spriteName);
                        }
                        else if (LobbyCardData.GetSpriteIdByName(spriteName, -1) != -1)
                        {
                            instance.HeaderSprite.SetSprite(LobbyCardData, spriteName);
                        }

                        if (instance.ProgressiveBackground != null)
                        {
                            instance.ProgressiveBackground.SetActive(isProgressive);
                        }

                        if (cardColors != null)
                        {
                            // A colour entry is matched by machine name, and its four components
                            // become the card background's RGBA.
                            var cardColor = cardColors.FirstOrDefault(c => c.MachineName == bundle.Name);
                            if (cardColor != null && instance.Background != null)
                            {
                                instance.Background.color = new Color(cardColor.RedPercent, cardColor.GreenPercent, cardColor.BluePercent, cardColor.AlphaPercent);
                            }
                        }
                    }

                    x += 125;
                }
            }
        }

        if (NextLobbyButton != null && canAccessNextLobby)
        {
            // The next button sits 75 past the end of the last slot, and the strip grows by 200 in
            // all so the button stays inside the scroll width.
            x += 100f;
            NextButtonInstance = Instantiate(
                NextLobbyButton, Vector3.zero, Quaternion.identity) as tk2dUIItem;

            NextButtonInstance.transform.parent = MapContent.transform;
            NextButtonInstance.transform.localPosition = new Vector3 (x - 25f, 0, 0);

            NextButtonInstance.OnClick += new System.Action(NextLobbyButton_OnClick);
            x += 100f;
        }

        if (LastLobbyButton != null && canAccessLastLobby)
        {
            LastButtonInstance = Instantiate(
                LastLobbyButton, Vector3.zero, Quaternion.identity) as tk2dUIItem;

            LastButtonInstance.transform.parent = MapContent.transform;
            // The previous-lobby button is placed at a fixed x of 175, left of the first map item,
            // which starts after x = 330.
            int LastAlignment = 175;
            LastButtonInstance.transform.localPosition = new Vector3 (LastAlignment, 0, 0);

            LastButtonInstance.OnClick += new System.Action(LastLobbyButton_OnClick);
        }

        // w is the full strip width, and x becomes the centre used for the background, offset by
        // 318.
        float w = x;
        x = (x - 318f) / 2f;

        if (lobbyConfig == null || lobbyConfig.ScaleBackground)
        {
            for (int i = 0; i < MapBG.transform.childCount; i++)
            {
                var child = MapBG.transform.GetChild(i);
                float z = child.position.z;

                // Depth and scale grow with the strip: at w = 2500, z is unchanged and a child at
                // z = 0 gets scale 2500 × 0.009765625 ≈ 24.41; deeper children get larger to allow
                // for the tan(π/6) term.
                z *= w / 2500.0f;

                child.position = new Vector3(x, 0, z);

                float s = 0.009765625f * (w + 2.0f * Mathf.Tan(Mathf.PI / 6.0f) * z);
                child.GetComponent<tk2dSprite>().scale = new Vector3(s, s, s);
            }
        }

        // A lobby with its own background file hides the default map background. If LobbyBG is
        // null because loading failed, no background is shown.
        if (lobbyConfig != null && !string.IsNullOrEmpty(lobbyConfig.Filename))
        {
            MapBG.SetActive(false);

            if (LobbyBG != null)
            {
                LobbyBGInstance = Instantiate(LobbyBG, Vector3.zero, Quaternion.identity) as GameObject;
                LobbyBGInstance.transform.parent = MapBG.transform.parent;

                UpdateLobbyMusicVolume();
            }
        }

        // Cards holds any cards assigned in the inspector as well as those created above, so all
        // of them get the play handler.
        foreach (var card in Cards)
        {
            card.OnPlayClicked += CardPlayClicked;
        }


        MenuButton.OnClick += new System.Action(MenuButton_OnClick);
        MuteButton.OnClick += MuteButton_OnClick;
        MuteButton.gameObject.SetActive(false);
        this.LevelUI.Exp = UserManager.Instance.User.Exp;

        UI.OnDialogBlockComplete += UI_OnDialogBlockComplete;
        AdManager.Instance.OnCreditsRedeemed += Ads_OnCreditsRedeemed;


        // Sets the scroll step from the current lobby's bundle count: 5 bundles give 1/4 = 0.25,
        // and 0 or 1 bundle gives 1.
        var allBundles = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"));
        var numBundles = allBundles.FindAll(b => b.Lobby == UserManager.Instance.User.CurrentLobby).Count - 1;
        ScrollButtonInterval = 1.0f / Math.Max(1, numBundles);
    }

    private void RefreshMuteButton()
    {
        // The button sprite and the on/off icons are all chosen from MuteMusic alone.
        this.MuteButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite(UserManager.Instance.User.MuteMusic ? "ui_button_chrome_gray" : "ui_button_chrome_blue");
        this.MuteOnSprite.gameObject.SetActive(!UserManager.Instance.User.MuteMusic);
        this.MuteOffSprite.gameObject.SetActive(UserManager.Instance.User.MuteMusic);
    }

    private void MuteButton_OnClick()
    {
       	// Music and sound are muted together, so a single tap toggles both flags to the same
       	// value.
       	UserManager.Instance.User.MuteMusic = !UserManager.Instance.User.MuteMusic;
       	UserManager.Instance.User.MuteSound = UserManager.Instance.User.MuteMusic;
        RefreshMuteButton();
        UI.NotifySoundSettingsChanged();
        UpdateLobbyMusicVolume();
    }

    private void RedeemedCreditsDialog_OnClose()
    {
        ModalBG.SetActive(false);
        // Closing the redeemed-credits dialog clears the modal background and plays the roll-up
        // sound.
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
    }

    void Ads_OnCreditsRedeemed(float obj)
    {
        UILogic UI = (UILogic)FindObjectOfType(typeof(UILogic));
        // The dialog receives the redeemed amount before it is queued, and its close handler is
        // attached at the same time.
        var dialog = UI.DialogManager.CreateDialog<RedeemedCreditsDialog>("RedeemCreditsDialog");
        dialog.Init(obj);
        dialog.OnClose += RedeemedCreditsDialog_OnClose;
        UI.DialogManager.Queue(dialog);
    }

    private void UI_OnDialogBlockComplete()
    {
        ModalBG.SetActive(false);
    }

    private void LastLobbyButton_OnClick()
    {
        // Lobby 1 is the lowest, and an active remote load also blocks a second request.
        if (UserManager.Instance.User.CurrentLobby <= 1)
        {
            return;
        }

        if (Loader != null)
        {
            return;
        }

        StartCoroutine(LoadLobby(UserManager.Instance.User.CurrentLobby - 1));
    }

    private void UI_OnRewardRedeemed(string msg)
    {
        UpdateExp(UserManager.Instance.User.Exp);
    }

    private void NextLobbyButton_OnClick()
    {
        // LoadingLobby stays true once the scene reload has begun, so repeated taps can't start
        // another load.
        if (Loader != null || LoadingLobby)
            return;

        StartCoroutine(LoadLobby(UserManager.Instance.User.CurrentLobby + 1));
    }

    bool LoadingLobby = false;
    /// <summary>
    /// Non-null only while a remote background is downloading; the button handlers and Update rely
    /// on that.
    /// </summary>
    LobbyLoader Loader;
    tk2dUIItem NextButtonInstance;
    tk2dUIItem LastButtonInstance;

    /// <summary>
    /// Coroutine that resolves the target lobby's background, then saves the lobby number and
    /// reloads the lobby scene. A remote config is downloaded through LobbyLoader, and a local one
    /// is loaded from Resources.
    /// </summary>
    private System.Collections.IEnumerator LoadLobby(int lobbyIndex)
    {
        var cfg = UserManager.Instance.User.LastBundleConfig.GetLobbyConfig(lobbyIndex);
        // The load direction decides which button's progress bar is shown.
        bool isLoadingNextLobby = (lobbyIndex > UserManager.Instance.User.CurrentLobby);
        // Cleared first so a lobby with no config, or a failed load, does not reuse the previous
        // lobby's background.
        LobbyBG = null;
        if (cfg != null)
        {
            if (cfg.IsRemote)
            {
                Loader = new LobbyLoader(cfg);
                Debug.Log("Attempting to load remote lobby from: " + Loader.GetAssetUrl());
                // The progress bar appears only when the bundle isn't cached, but it is hidden
                // either way after the load.
                if (!Loader.IsCached())
                    ShowLoadingBar(isLoadingNextLobby);
                yield return StartCoroutine(Loader.Load());
                LobbyBG = Loader.LobbyBG;
                Loader = null;
                HideLoadingBar();
            }
            else
            {
                string lobbyBgPath = cfg.Filename;

                var ext = ".unity3d";
                if (lobbyBgPath.EndsWith(ext))
                {
                    // Resources paths have no extension, so a name such as "Lobbies/Beach.unity3d"
                    // is reduced to "Lobbies/Beach".
                    lobbyBgPath = lobbyBgPath.Substring(0, lobbyBgPath.Length - ext.Length);
                }

                Debug.Log("Attempting to load local lobby from: " + lobbyBgPath);
                GameObject backgroundPrefab = Resources.Load(lobbyBgPath) as GameObject;

                if (backgroundPrefab != null)
                {
                    LobbyBG = backgroundPrefab;
                }
            }
        }

        LoadingLobby = true;
        // CurrentLobby is set before the scene reload, because SetupUI reads it to build the new
        // map.
        UserManager.Instance.User.CurrentLobby = lobbyIndex;
        var operation = Application.LoadLevelAsync("Lobby1");
    }

    private void ShowLoadingBar(bool isLoadingNextLobby)
    {
        var button = LastButtonInstance;
        if (isLoadingNextLobby)
            button = NextButtonInstance;
        if (button == null)
            return;

        // The bar starts deactivated, so the search has to include inactive children.
        var pBar = button.transform.FindChildIncludingDeactivated("ProgressBar");
        if (pBar == null)
        {
            Debug.Log("Couldnt find \"ProgressBar\" child in the next or last buttons");
            return;
        }
        pBar.gameObject.SetActive(true);
    }

    private void HideLoadingBar()
    {
        var buttons = new List<tk2dUIItem>();
        if (NextButtonInstance != null)
            buttons.Add(NextButtonInstance);
        if (LastButtonInstance != null)
            buttons.Add(LastButtonInstance);
        foreach (var button in buttons)
        {
            var pBar = button.transform.FindChild("ProgressBar");
            if (pBar != null)
                pBar.gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        // Undoes the subscriptions made in SetupUI so the handlers don't outlive this scene's
        // objects.
        UI.OnDialogBlockComplete -= UI_OnDialogBlockComplete;
        AdManager.Instance.OnCreditsRedeemed -= Ads_OnCreditsRedeemed;
        UI.OnRewardRedeemed -= UI_OnRewardRedeemed;
    }

    private void CardPlayClicked(object sender, MachineClickedEvent e)
    {
        // The sender is passed on only if it is a DownloadableLobbyCard; otherwise null is passed.
        TransitionToSlot(e.MachineName, e.LoadType, sender as DownloadableLobbyCard);
    }

    public void UpdateExp(double value, bool instant = false)
    {
        this.LevelUI.Exp = value;
    }

    private void MenuButton_OnClick()
    {
        var menu = UI.OpenMenu("lobby");
        // Changes made in the menu's sound settings are applied to the lobby music volume.
        menu.OnSoundSettingsChanged += UpdateLobbyMusicVolume;
    }
}

public class MachineLevelUI : MonoBehaviour
{
    public tk2dClippedSprite LevelBar;
    public tk2dClippedSprite LevelBrightBar;
    public tk2dSlicedSprite LevelGlowBar;

    public tk2dTextMesh LevelText;

    public int Rarity
    { get; set; }

    void Start()
    {
        // Both highlight bars start hidden and transparent; StartAnimation turns them on.
        LevelBrightBar.gameObject.SetActive(false);
        LevelGlowBar.gameObject.SetActive(false);

        //set to 0
        BarAlpha = 0;
    }

    /// <summary>
    /// Number of experience tweens still running; the glow fades out only once this count returns
    /// to zero.
    /// </summary>
    int animating = 0;
    /// <summary>
    /// Holds the pending fade-out tween so a new animation can kill it before fading back in.
    /// </summary>
    Tweener existingExpGrow;

    /// <summary>
    /// Fades the highlight in, then tweens Exp toward the new value, capped at the highest level's
    /// RequiredExp. HOTween sets the "BarAlpha" and "Exp" properties by name, so renaming them
    /// would break the tweens.
    /// </summary>
    public void StartAnimation(double newExp, float delay)
    {
        if(newExp == Exp)
            return;

        LevelBrightBar.gameObject.SetActive(true);
        LevelGlowBar.gameObject.SetActive(true);

        if (existingExpGrow != null)
        {
            HOTween.Kill(existingExpGrow);
            existingExpGrow = null;
        }

        HOTween.To(this, 0.2f, new TweenParms()
            .Delay(delay+0.2f)
            .Prop("BarAlpha", 1f)
            .OnStart(() => SlotsAudioManager.Instance.Play(Resources.Load("Audio/Diamonds_Collect") as AudioClip, 0.4f)));

        // Clamping can make newExp equal the current Exp, as when a bar is already full; that case
        // skips the experience tween and only fades out.
        var maxLev = GameConfig.Instance.HighestLevel();
        if(newExp > maxLev.RequiredExp)
            newExp = maxLev.RequiredExp;

        if (newExp != Exp)
        {
            animating++;
            HOTween.To(this, 1f, new TweenParms()
                .Delay(delay+0.2f)
                .Prop("Exp", new PlugDouble(newExp))
                .OnComplete(() =>
                {
                    Exp = newExp;
                    animating--;

                    // Only turn the bar off once all machines have animated
                    if (animating == 0)
                    {
                        existingExpGrow = HOTween.To(this, 0.7f, new TweenParms()
                            .Prop("BarAlpha", 0f)
                            .OnComplete(() => {
                                LevelBrightBar.gameObject.SetActive(false);
                                LevelGlowBar.gameObject.SetActive(false);
                                existingExpGrow = null;
                            }));
                    }
                }));
        }
        else if(animating == 0)
        {
            existingExpGrow = HOTween.To(this, 0.7f, new TweenParms()
                .Prop("BarAlpha", 0f)
                .Delay(delay + 0.2f)
                .OnComplete(() => {
                    LevelBrightBar.gameObject.SetActive(false);
                    LevelGlowBar.gameObject.SetActive(false);
                    existingExpGrow = null;
                }));
        }
    }


    private float barAlpha = 0;
    /// <summary>
    /// Setting this tints both highlight bars white with the given alpha, and tweening it produces
    /// the fade.
    /// </summary>
    public float BarAlpha
    {
        get { return barAlpha; }
        set
        {
            barAlpha = value;

            if(LevelGlowBar != null)
                LevelGlowBar.color = new Color(1,1,1, value);

            if(LevelBrightBar != null)
            LevelBrightBar.color = new Color(1,1,1, value);
        }
    }

    private double exp;
    public double Exp
    {
        get { return exp; }
            set
            {
                exp = value;
                // Rarity selects the RequiredXP column through Rarity-1, so it must be at least 1.
                // The entry at index level.Level is taken as the next level.
                var level = GameConfig.Instance.GetMachineLevelForXP(value, Rarity);

                Engine.Config.MachineLevel nextLevel = null;
                if(level.Level < GameConfig.Instance.MachineLevels.Count)
                {
                    nextLevel = GameConfig.Instance.MachineLevels[level.Level];
                }

                float value2 = 1.0f;
                if(nextLevel != null)
                {
                    // Fraction of the way to the next level: with 100 required now, 300 next and
                    // 200 earned, it gives 0.5. At the top level it stays 1, a full bar.
                    value2 = (float)((value - level.RequiredXP[Rarity-1]) / (nextLevel.RequiredXP[Rarity-1] - level.RequiredXP[Rarity-1]));
                }

                LevelBar.ClipRect = new Rect(0, 0, value2, 1);
                LevelBrightBar.ClipRect = new Rect(0, 0, value2, 1);

                // The glow width follows the fraction, 20 + 206 × 0.5 = 123 in the example, and
                // never goes below 20.
                float lb = 20f + 206f * value2;
                if(lb < 20f)
                    lb = 20f;
                LevelGlowBar.dimensions = new Vector2(lb, 57f);

                LevelText.text = level.Level.ToString();
        }
    }
}

public class MapButton : MonoBehaviour
{
    public event EventHandler Clicked;

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Raises Clicked with this object as sender and no arguments; nothing happens if there are no
    /// subscribers.
    /// </summary>
    public void RaiseClicked()
    {
        if(Clicked != null)
            Clicked(this, EventArgs.Empty);
    }
}

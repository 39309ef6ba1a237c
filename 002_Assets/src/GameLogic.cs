/*
 * Runs one slot-machine scene on top of the Engine code. Awake loads the game config if needed,
 * and Start reads the LoadTarget left by the lobby or a direct jump, picks a default bet, sets up
 * the high-roller, progressive or normal HUD, and hooks UI events through TieIntoUI. Input events
 * from UILogic (spin, bet up or down, menu, help, transition confirm) are forwarded to the current
 * screen's SlotMachineView and its state machine. Screen changes go through Transition, which
 * picks background effects and the next screen, then runs a flip, a solid-colour fade or an
 * instant swap before raising TransitionComplete. OnDestroy unhooks the events, saves the user and
 * drops scene references.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;

/// <summary>
/// Game logic - this is unity specific - no Unity API stuff should go into engine
/// </summary>
public class GameLogic: MonoBehaviour {
	
	/// <summary>
	/// Searched by CurrentSlotMachine and LookupScreen, and fully hidden by the instant and fade
	/// transitions before the target is shown. Start overwrites index 3 with the instantiated
	/// DoubleOrNothing screen.
	/// </summary>
	public ScreenBehavior[] Screens;					// all the primary ways to see content
	public ScreenBehavior MainSlot;						// primary slot screen
	public ScreenBehavior FreeSpinSlot;					// free spins screen
	public ScreenBehavior Bonus;						// bonus screen
	public ScreenBehavior Progressive;					// progressive screen
	public ScreenBehavior DoubleOrNothing;              // double or nothing bonus game
	/// <summary>
	/// Start instantiates this prefab and stores the copy in DoubleOrNothing, so the live screen is
	/// never the prefab itself.
	/// </summary>
	public ScreenBehavior DoubleOrNothingPrefab;        // double or nothing bonus game prefab
	public GameObject ReelPrefab;						// the reel used for slots and free spins
	public InMachineProgressMeter ProgressMeter;        // progress towards unlocking new symbols
	public AudioClip EnterAudio;
	public BGManager Background;                        // background art and sounds
	public tk2dSpriteCollectionData ArtSet;
	public UILogic UI;									// must be able to see UI too, FindObjectOfType does this
	public AchievementDialog AchievementDialog {get;set;}
	public float LargeNotifPosition;
	public bool InMachineProgressionEnabled {get; set;}
	public event EventHandler TransitionComplete;
	public event EventHandler TransitionMidway;
	public event EventHandler<SlotSelectEventArgs> OnSlotSelected;
	public event EventHandler OnGotoLobby;
	public event EventHandler OnDirectSlotJump;			// This is used for indirectly causing a level in unity to unload as an alternative to Application.LoadLevel, so that Doobers the slot machine/daily spin CAN reference can be released
	public event Action OnDoubleOrNothing;
	private bool helpReturnsToGame = true;              // false when help was opened from the achievements page, so it goes back there
	/// <summary>
	/// Set by ActivateUI and DeactivateUI. Update and the tournament settings handler show the
	/// tournament window only while this is true, so it is not shown behind help or the
	/// achievements panel.
	/// </summary>
	private bool UIActive;

	/// <summary>
	/// Handed to the help dialog in ShowHelpDialog. Nothing in this class assigns it.
	/// </summary>
	public Engine.SlotConfig CurrentPrimarySlotConfig;  // Current Primary Slot Config being played
	/// <summary>
	/// Stays at 0 unless Start finds a progressive config for the machine, so IsQualifyingBet is
	/// true for every non-negative bet on other machines.
	/// </summary>
	public double MinQualifyingBet;                     // Minimum bet required to take advantage of Progressives

	public ScreenBehavior CurrentScreen { get; set; }
	public ScreenStateMachine CurrentScreenStateMachine { get { return CurrentScreen.GetStateMachine(); } }
	/// <summary>
	/// Returns the engine machine of the first SlotMachineView in Screens, or null when Screens
	/// holds none. Bet lookups in AdjustBet and GetDefaultBet depend on this being non-null.
	/// </summary>
	public SlotMachine CurrentSlotMachine
	{
		get
		{
			foreach (ScreenBehavior sb in Screens)
			{
				if (sb is SlotMachineView)
				{
					return (sb as SlotMachineView).Machine;
				}
			}
			return null;
		}
	}
	public bool SecondaryUIEnabled { get; set; }

    /// <summary>
    /// Both conditions are needed: the "Progressive" experiment must be set to 1, and the game
    /// config must hold a progressive entry for this machine name.
    /// </summary>
    public static bool IsMachineProgressive(string machineName) {
        return UserManager.Instance.GetExperiment("Progressive") == 1 && GameConfig.Instance.HasProgressiveConfigForMachine(machineName);
    }

    /// <summary>
    /// True only when the last bundle config has a high-roller entry whose Id equals the machine
    /// name. A missing list counts as not high roller.
    /// </summary>
    public static bool IsHighRoller(string machineName) {
        List<HighRollerConfig> highRollerConfigs = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs;
        if(highRollerConfigs == null) {
            return false;
        }
        HighRollerConfig config = highRollerConfigs.FirstOrDefault(c => c.Id == machineName);
        return !(config == null);
    }

    /// <summary>
    /// Compares the live bet with MinQualifyingBet. For example, with a minimum of 500, a bet of
    /// 500 qualifies and a bet of 400 does not.
    /// </summary>
    public bool IsQualifyingBet {
        get {
            return Bet >= MinQualifyingBet;
        }
    }

    /// <summary>
    /// Colours the progressive UI green-style or red to match IsQualifyingBet. The toasters change
    /// only when showToaster is set, so callers can recolour silently; the red toaster is given the
    /// minimum bet to display.
    /// </summary>
    public void ModifyProgressiveUI(bool showToaster) {
        if(IsQualifyingBet) {
            UI.SetProgressiveUIColored();
            if (showToaster) {
                UI.ShowGreenProgressiveToaster();
                UI.HideRedProgressiveToaster();
            }
        } else {
            UI.SetProgressiveUIRed();
            if (showToaster) {
                UI.HideGreenProgressiveToaster();
                UI.ShowRedProgressiveToaster(MinQualifyingBet);
            }
        }
    }

	/// <summary>
	/// Runs after Awake has loaded GameConfig. Order matters here: the UI camera must be hooked up
	/// before dialogs are built, and the bet must be set before the progressive bet dialog reads
	/// it.
	/// </summary>
	void Start () {
        StatsManager.Instance.QuickEvent("Machine_Started");

        UI = (UILogic)FindObjectOfType(typeof(UILogic));

		//kludgy, but there can only be one MainUICamera (unity restriction: only 1 camera can be tagged MainCamera) - must hook it up here:
		tk2dUIManager.Instance.UICamera = UI.Camera;
		UI.Camera.gameObject.SetActive(true); //some scenes disable the camera as part of cleanup. This makes sure it's enabled.

		// The copy replaces index 3 of Screens so that transitions and CurrentSlotMachine work
		// with the live instance.
		DoubleOrNothing = Instantiate(DoubleOrNothingPrefab);
		Screens[3] = DoubleOrNothing;

		CurrentScreen = MainSlot;
		ToggleVisibility(MainSlot, true);
		ToggleVisibility(Bonus, false);
		ToggleVisibility(Progressive, false);
		ToggleVisibility(FreeSpinSlot, false);
		ToggleVisibility(DoubleOrNothing, false);

		//load transfer object is used to communicate with the lobby so it knows 
		//what slot machine the client wants to load into
		LoadTarget lt = (LoadTarget)FindObjectOfType(typeof(LoadTarget));
		// The LoadTarget is found by type and must exist; it is created by the lobby or by
		// UI_OnJumpToMachine before the scene loads.
		PersistedLogicManager.Instance.SetMachineFilter(lt.MachineName);
        // Read now, before any help is shown, because UIHelpClosed marks the help as viewed.
        bool hasViewedHelp = UserManager.Instance.User.HasViewedHelpForMachine(lt.MachineName);
        // create achievement dialog for a high roller machine
		if (lt.IsHighRoller && UI.AchievementsDialog != null) {
			AchievementDialog = Instantiate (UI.AchievementsDialog);
            AchievementDialog.Build(UserManager.Instance.User, GameConfig.Instance);
			// Reactivates the game UI before raising OnGotoLobby. With no subscriber the click
			// does nothing.
			AchievementDialog.LobbyButton.OnClick += () => {
				if(OnGotoLobby != null) {
					UI.ActivateUI();
					OnGotoLobby(this, EventArgs.Empty);
				}
			};
			// Clears helpReturnsToGame so that closing help reopens the achievements panel, and
			// hides that panel while help is up.
			AchievementDialog.RulesButton.OnClick += () => {
				helpReturnsToGame = false;
				ShowHelpDialog();
				AchievementDialog.gameObject.SetActive(false);
			};
            AchievementDialog.PlayButton.OnClick += PlayButton_OnClick;
            AchievementDialog.OnInfoClick += AchievementInfo_OnClick;
            AchievementDialog.OnLockedClick += AchievementInfo_OnLockedClick;
		}

		// handle different machine types
        bool isMachineProgressive = IsMachineProgressive(lt.MachineName);
        // GetDefaultBet targets 4 percent of credits among the bets allowed at the user's level.
        // The stored result then becomes the live Bet.
        Bet = UserManager.Instance.SetBet(GetDefaultBet()); //set bet first

        // The returned amount is discarded; the call is made so the bet buttons are restyled for
        // the current bet.
        AdjustBet(0, Bet);

        //set minqualifying bet
        if (isMachineProgressive) {
            MinQualifyingBet = GameConfig.Instance.GetProgressiveConfigForMachine(lt.MachineName).MinBet;
        }
        // high rollers
        if (lt.IsHighRoller) {
            UI.AchievementUI.gameObject.SetActive(true);
            UI.LevelUI.gameObject.SetActive(false);
            UI.MachineHUD.SetSprite("ui_highroller_reel_bg");
        }
        // progressive
        else if (isMachineProgressive) {
            double minBet = MinQualifyingBet;

            double[] betItems;

			// When the bet already qualifies, the dialog offers two steps below the minimum bet,
			// one step below, the current bet, and one step above the current bet. AdjustBet
			// clamps at the top, so when no higher step exists increaseBet equals Bet and -1 is
			// passed in its place.
			if(IsQualifyingBet) {
				double increaseBet = AdjustBet(1);
				double minus1notmin = AdjustBet(-1, minBet);
				double minus2notmin = AdjustBet(-2, minBet);

				// Each AdjustBet call above also restyles the bet buttons, so the button state
				// left behind is that of the last call.
				betItems = new double[]{
					minus2notmin,
					minus1notmin,
					Bet,
					increaseBet > Bet ? increaseBet : -1,
				};
            } else {
				// When the bet is below the minimum, the offer is built around the minimum bet:
				// two steps below, one step below, the minimum itself, and one step above it.
				double increaseBet = AdjustBet(1, minBet);
				double minus1notmin = AdjustBet(-1, minBet);
				double minus2notmin = AdjustBet(-2, minBet);

				// Keeps the lowest offered bet from exceeding the current bet.
				if(minus2notmin > Bet)
					minus2notmin = Bet;

				betItems = new double[]{
					minus2notmin,
					minus1notmin,
					minBet,
					increaseBet,
				};
            }

                   
            
            // Queued rather than shown at once. Its callback, OnProgressiveBetSet, stores the
            // chosen bet and may reveal the machine.
            ProgressiveBetDialog dialog = UI.DialogManager.CreateDialog<ProgressiveBetDialog>("ProgressiveBetDialog");
            dialog.Init(lt.MachineName, betItems, minBet, OnProgressiveBetSet);
            UI.DialogManager.Queue(dialog, false);

            UI.AchievementUI.gameObject.SetActive(false);
            UI.LevelUI.gameObject.SetActive(true);
            UI.MachineHUD.SetSprite("ui_reel_bg");
        }
        // normal machine
		else {
            UI.AchievementUI.gameObject.SetActive(false);
            UI.LevelUI.gameObject.SetActive(true);
            UI.MachineHUD.SetSprite("ui_reel_bg");
            // The machine level UI is enabled only for a full lobby, using the rarity carried by
            // the LoadTarget.
            if (UserManager.Instance.User.LastBundleConfig.IsFullLobby()) {
                UI.EnableMachineLevelUI(lt.Rarity);
            }
        }
		
		// Registers this scene with the game state machine, then tells the current GameState that
		// the transition into the machine has finished.
		GameStateMachine.Instance.Game = this;
		((GameStateMachine.Instance.CurrentState as GameState)).TransitionComplete();
		
		UI.UIAdjustmentsAllowed = true;
		SecondaryUIEnabled = true;
        UI.Modal = ModalMode.Blocked;

		// Width divided by height at or under 1.55 counts as tablet. For example, 1024x768 gives
		// 1.33 and is a tablet; 1920x1080 gives 1.78 and is not.
		AdjustForAspectRatio((float)Screen.width/Screen.height <= 1.55);
		
		TieIntoUI();
        StartCoroutine(AssetBundleManager.Instance.PreloadLoop(10, 30));
		
		//hide the machine behind help/dialogs on first play, and for progressive or high roller machines
		if (!hasViewedHelp || isMachineProgressive || lt.IsHighRoller) {
			// Hides the slot screen and deactivates the UI so the help dialog or the progressive
			// or achievement flow covers the machine. The matching show happens in UIHelpClosed,
			// PlayButton_OnClick or OnProgressiveBetSet.
			UI_OnDisplayingHelp();
		}

		UI.SetLargeNotifLocation (LargeNotifPosition);
		
		// User could've leveled up from other bundle config (incentives, spin credits, etc.)
		// so we update spin credits here for ALL slots.
		CheckIncentives();
		
        //when a scene is revisited, clear previously granted achievements
        UserManager.Instance.CheckForCompletedAchievements();

        // double or nothing window off by default
        UI.ToggleDoubleOrNothing(false);
        UI.ToggleWatchToEarn(false);

        Sale sale = SaleManager.Instance.ActiveSale;

        if(sale != null && UI.SaleHUDButtonText != null) {
            // The "p0" format scales the fraction by 100 with no decimals, so a discount of 0.3 is
            // shown as thirty percent, followed by a line break and OFF.
            UI.SaleHUDButtonText.text = string.Format("{0:p0}\nOFF", sale.PercentageDiscount);
        }

        UI.SaleHUDButton.gameObject.SetActive(SaleManager.Instance.ActiveSale != null);
        StartCoroutine(SaleHUDButtonCheckCoroutine());
        SlotMachine machine = CurrentSlotMachine;
        // Bets are asked for ten levels ahead of the user's level. If even that yields a single
        // bet, the add and subtract buttons are hidden because there is nothing to step through.
        System.Collections.Generic.List<Bet> allowedBets = machine.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum + 10);
        if(allowedBets.Count == 1) {
            UI.BetAddButton.gameObject.SetActive(false);
            UI.BetSubtractButton.gameObject.SetActive(false);
        } else {
            UI.BetAddButton.gameObject.SetActive(true);
            UI.BetSubtractButton.gameObject.SetActive(true);
        }
        
        // Random.Range on floats returns a value from 0 to 1, so the enter sound plays on roughly
        // half of machine entries.
        if(UnityEngine.Random.Range(0f, 1f) < 0.5f) {
            SlotsAudioManager.Instance.Play(EnterAudio, 1);
        }

        if (ProgressMeter != null && ProgressMeter.gameObject != null) {
            // Progression is on only when the meter exists and the machine has a payout whose
            // reward type contains "BonusFragment". The meter's visibility follows the same flag.
            InMachineProgressionEnabled = CurrentSlotMachine.Config.Payouts.Exists(p => p.RewardType.Contains("BonusFragment"));
            ProgressMeter.gameObject.SetActive(InMachineProgressionEnabled);
        }
        else {
            InMachineProgressionEnabled = false;
        }
        
        if(InMachineProgressionEnabled) {
            ProgressMeter.Initialize(lt.MachineName);
        }

		// The window is activated so that StartTournament can run on it, and is then hidden again
		// unless CanShowTournamentUI allows it for this machine.
		if(UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null) {
			UI.TournamentWindow.gameObject.SetActive (true);
			UI.TournamentWindow.StartTournament (lt.MachineName);
			UI.TournamentWindow.gameObject.SetActive (CanShowTournamentUI (lt.MachineName));
		}

        // Set last so that Update may begin showing the tournament window once startup is done.
        UIActive = true;

        StatsManager.Instance.QuickEvent("Machine_StartComplete");
	}

    /// <summary>
    /// All three must hold: the user has not disabled tournaments, the machine has a tournament
    /// config, and the "Tournaments" experiment is 1.
    /// </summary>
    private bool CanShowTournamentUI(string machineName) {
        return !UserManager.Instance.User.TournamentsDisabled && GameConfig.Instance.HasTournamentConfigForMachine(machineName) && UserManager.Instance.GetExperiment("Tournaments") == 1;
    }

    private void AchievementInfo_OnClick(Engine.Config.Achievement achievement) {
        //launch info dialog
        ShowAchievementInfoDialog(achievement);
    }

    private void AchievementInfo_OnLockedClick() {
        AchievementDialog.ShowLockedDialog("Complete the current open trials to unlock more and gain rewards!");
    }

    /// <summary>
    /// Returns from the achievements panel to the slot screen and lifts the modal block placed
    /// during Start.
    /// </summary>
    private void PlayButton_OnClick() {
        //hide achievements panel
        AchievementDialog.gameObject.SetActive(false);
        //re-activate the slot screen
        CurrentScreen.gameObject.SetActive(true);
        ActivateUI();
        UI.Modal = ModalMode.Off;
    }

    /// <summary>
    /// Called by the progressive bet dialog. It stores the chosen bet and shows the matching
    /// toaster.
    /// </summary>
    public void OnProgressiveBetSet(double bet) {
        Bet = UserManager.Instance.SetBet(bet);
        ModifyProgressiveUI(true);

        // The machine is revealed here only when help was already viewed. Otherwise the help
        // dialog is still pending, and UIHelpClosed reveals the machine instead.
        if(UserManager.Instance.User.HasViewedHelpForMachine(this.CurrentSlotMachine.Config.Name)) {
            MainSlot.gameObject.SetActive(true);
            ActivateUI();
            UI.Modal = ModalMode.Off;
        }
    }

    /// <summary>
    /// The optional callback is added to the dialog's OnClose; when none is passed, null is added.
    /// </summary>
    public void ShowAchievementInfoDialog(Engine.Config.Achievement achievement, Action callback = null) {
        AchievementInfoDialog dialog = UI.DialogManager.CreateDialog<AchievementInfoDialog>("AchievementInfo");
        dialog.Build(achievement, UserManager.Instance.User);
        dialog.OnClose += callback;
        UI.DialogManager.Queue(dialog, false);
    }

	public void AdjustForAspectRatio(bool tablet) {
        UI.AdjustForAspectRatio(tablet);
	}
	
	/// <summary>
	/// Every handler added here is removed by UntieFromUI, which OnDestroy calls, so the UI does
	/// not keep references into a destroyed scene.
	/// </summary>
	private void TieIntoUI() {
		UI.OnUIMenuClicked += UI_UIMenuClicked;
        UI.OnUIQuestsClicked += UI_OnUIQuestsClicked;
        UI.OnLevelUpDialogClosed += UI_OnLevelUpDialogClosed;
		UI.OnUISpin += UISpin;
		UI.OnUISpin_Down += UISpin_Down;
		UI.OnUISpin_Up += UISpin_Up;
		UI.OnUIAddBet += UIAddBet;
        UI.OnUISubBet += UISubBet;
        UI.OnUITransitionConfirm += UITransitionConfirm;
        UI.OnGotoLobby += UI_OnGotoLobby;
        UI.OnJumpToMachine += UI_OnJumpToMachine;
		UI.OnShakeScreen += UI_OnShakeScreen;
		UI.OnDisplayingHelp += UI_OnDisplayingHelp;
        UI.OnMusicPlayed += UI_OnMusicPlayed;
        UI.OnSoundSettingsChanged += UI_OnSoundSettingsChanged;
        UI.OnTournamentSettingsChanged += UI_OnTournamentSettingsChanged;
        UI.OnDoubleOrNothing += UI_OnDoubleOrNothing;

		if(UI.AchievementButton != null) {
			UI.AchievementButton.OnClick += OnShowAchievements;
		}

        EnableHelpTrigger(true);

        AdManager.Instance.OnCreditsRedeemed += Instance_OnCreditsRedeemed;

        AdManager.Instance.OnSaleClicked += Instance_OnSaleClicked;

		// Each slot view sends its doobers toward the diamonds display in the level UI and builds
		// its effects once that target is set.
		foreach(ScreenBehavior sb in Screens)
		{
			if(sb is SlotMachineView)
			{
				(sb as SlotMachineView).DooberTarget = UI.LevelUI.Diamonds;
                (sb as SlotMachineView).BuildEffects();
			}
		}

        UI.RateAppFlow.ShouldFireOnLobbyLoad = true;
	}

    /// <summary>
    /// Opens the purchase dialog in sale mode and starts buying the sale item with the given id
    /// right away.
    /// </summary>
    void Instance_OnSaleClicked (string id) {
        PurchaseDialog dialog = UI.DialogManager.CreateDialog<PurchaseDialog>("PurchaseDialogContainer");
        dialog.Setup("Sale", true);
        UI.DialogManager.Queue(dialog, true);
        dialog.Purchase(id);
    }

    /// <summary>
    /// Looks UILogic up again by type instead of using the UI field. The credit amount is passed to
    /// the dialog, and on close the dialog calls back into UILogic.
    /// </summary>
    private void Instance_OnCreditsRedeemed(float obj) {
        UILogic uiLogic = (UILogic)FindObjectOfType(typeof(UILogic));
            
        RedeemedCreditsDialog dialog = uiLogic.DialogManager.CreateDialog<RedeemedCreditsDialog>("RedeemCreditsDialog");
        dialog.Init(obj);
        dialog.OnClose += uiLogic.RedeemedCreditsDialog_OnClose;
        uiLogic.DialogManager.Queue(dialog, false);
    }

    /// <summary>
    /// One method both adds and removes the help trigger click handler. It quietly does nothing if
    /// the achievement UI, its "HelpTrigger" child or that child's tk2dUIItem is missing.
    /// </summary>
    private void EnableHelpTrigger(bool enabled)
    {
        if(UI.AchievementUI == null)
        {
            return;
        }
        Transform helpTriggerTransform = UI.AchievementUI.transform.FindChild("HelpTrigger");
        if(helpTriggerTransform == null)
        {
            return;
        }
        tk2dUIItem tk2dButton = helpTriggerTransform.gameObject.GetComponent<tk2dUIItem>();
        if(tk2dButton == null)
        {
            return;
        }
        if (enabled)
        {
            tk2dButton.OnClick += UI_OnHelpTrigger;
        }
        else
        {
            tk2dButton.OnClick -= UI_OnHelpTrigger;
        }
    }

    /// <summary>
    /// Shows the help dialog and hides the machine behind it. helpReturnsToGame is left true, so
    /// closing help returns to the game.
    /// </summary>
    private void UI_OnHelpTrigger()
    {
        ShowHelpDialog();
        UI_OnDisplayingHelp();
    }

	/// <summary>
	/// Mirrors TieIntoUI handler for handler. The doober target and RateAppFlow flag set there are
	/// not undone.
	/// </summary>
	private void UntieFromUI() {
		UI.OnUIMenuClicked -= UI_UIMenuClicked;
		UI.OnUIQuestsClicked -= UI_OnUIQuestsClicked;
        UI.OnLevelUpDialogClosed -= UI_OnLevelUpDialogClosed;
		UI.OnUISpin -= UISpin;
		UI.OnUISpin_Down -= UISpin_Down;
		UI.OnUISpin_Up -= UISpin_Up;
		UI.OnUIAddBet -= UIAddBet;
        UI.OnUISubBet -= UISubBet;
        UI.OnUITransitionConfirm -= UITransitionConfirm;
        UI.OnGotoLobby -= UI_OnGotoLobby;
        UI.OnJumpToMachine -= UI_OnJumpToMachine;
		UI.OnShakeScreen -= UI_OnShakeScreen;
		UI.OnDisplayingHelp -= UI_OnDisplayingHelp;
        UI.OnMusicPlayed -= UI_OnMusicPlayed;
        UI.OnSoundSettingsChanged -= UI_OnSoundSettingsChanged;
        UI.OnTournamentSettingsChanged -= UI_OnTournamentSettingsChanged;
        UI.OnDoubleOrNothing -= UI_OnDoubleOrNothing;

		if(UI.AchievementButton != null) {
			UI.AchievementButton.OnClick -= OnShowAchievements;
		}

        EnableHelpTrigger(false);

        AdManager.Instance.OnCreditsRedeemed -= Instance_OnCreditsRedeemed;

        AdManager.Instance.OnSaleClicked -= Instance_OnSaleClicked;
	}

    /// <summary>
    /// Background is reached by message, so a background without an UpdateSounds method is simply
    /// skipped.
    /// </summary>
    private void UI_OnSoundSettingsChanged() {
        Background.SendMessage("UpdateSounds", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Does nothing while the UI is inactive. Otherwise it first sets the window's visibility, then
    /// opens or closes it to match the user's tournament setting, but only when the experiment and
    /// the machine config allow tournaments.
    /// </summary>
    private void UI_OnTournamentSettingsChanged() {
        if(UIActive && UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null) {
            UI.TournamentWindow.gameObject.SetActive(CanShowTournamentUI(CurrentSlotMachine.Config.Name));
            if(UserManager.Instance.GetExperiment("Tournaments") == 1 && GameConfig.Instance.HasTournamentConfigForMachine(CurrentSlotMachine.Config.Name)) {
                if(UserManager.Instance.User.TournamentsDisabled) {
                    UI.TournamentWindow.CloseWindow(true);
                } else {
                    UI.TournamentWindow.OpenWindow(true);
                }
            }
        }
    }

    /// <summary>
    /// Logs the jump, then creates a LoadTarget carrying the machine name, load type and
    /// high-roller flag, which the next scene's Start finds by type.
    /// </summary>
    private void UI_OnJumpToMachine(string machineName, string loadType, bool isHighRoller) {
        // we're leaving, let stats know
        StatsManager.Instance.LogEvent(
            "Machine_DirectJump", 
            new Dictionary<string, object>(){{"MachineName", machineName}}
        );

        //create an object that causes our slot levels to unload when they are destroyed.
        //This is used in-place of Application.LoadLevel, but allows Doobers (and the daily spin, as another CAN example)
        //to cleanup its references to asset bundles.
        LoadTarget lt = new GameObject("LoadTarget").AddComponent<LoadTarget>();
        lt.MachineName = machineName;
        lt.LoadType = loadType;
        lt.IsHighRoller = isHighRoller;

        if(OnDirectSlotJump != null) {
            OnDirectSlotJump(this, EventArgs.Empty);
        }

        UI.Camera.gameObject.SetActive(false);
        // The camera is turned off before the load; Start turns it back on in the new scene.
        Application.LoadLevel("Slot");
    }

    private void UI_OnGotoLobby(object sender, EventArgs e) {
        if(OnGotoLobby != null) {
            OnGotoLobby(sender, e);
        }
    }
	
	/// <summary>
	/// Clears win animations and stops autospin before the menu opens. The menu itself opens only
	/// while secondary UI is enabled.
	/// </summary>
	private void UI_UIMenuClicked() {
        CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
        Autospinning = false;
        if(SecondaryUIEnabled) {	
            UI.OpenMenu("slotmachine");
        }
	}

    private void UI_OnUIQuestsClicked(){
        CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
        Autospinning = false;
    }

    /// <summary>
    /// Reassigning Bet runs its setter again, so the experience symbol value and the UI bet are
    /// refreshed for the new level. AdjustBet then restyles the buttons for the bets the new level
    /// allows.
    /// </summary>
    private void UI_OnLevelUpDialogClosed(){
        Bet = Bet; //This sets the bet level UI so it properly updates on level up.
        AdjustBet(0, Bet); //This adjusts the bet buttons - sets appropriate state.
        CurrentScreen.GetComponent<SlotMachineView>().RaiseAnimationComplete();
        AssetBundleManager.Instance.RefreshBundleConfig();
    }

    /// <summary>
    /// Lets the slot view continue at once when no dialog is blocking. Otherwise autospin is
    /// stopped and the view waits until UI_OnDialogBlockComplete fires.
    /// </summary>
    public void WaitForBlockingDialog()
    {
        if (!UI.HasDialogBlock())
        {
            CurrentScreen.GetComponent<SlotMachineView>().RaiseAnimationComplete();
        }
        else
        {
            Autospinning = false;
            UI.OnDialogBlockComplete += UI_OnDialogBlockComplete;
        }
    }

    /// <summary>
    /// Unsubscribes before continuing, so a later dialog block does not call the view again.
    /// </summary>
    private void UI_OnDialogBlockComplete()
    {
        UI.OnDialogBlockComplete -= UI_OnDialogBlockComplete; //one shot, remove
        CurrentScreen.GetComponent<SlotMachineView>().RaiseAnimationComplete();
    }

    /// <summary>
    /// Marks help as viewed for this machine, so the first-play help is skipped next time. It then
    /// returns either to the game or to the achievements panel, and resets the return flag in the
    /// second case.
    /// </summary>
    public void UIHelpClosed() {
        StatsManager.Instance.QuickEvent("Machine_HelpClosed");

        UserManager.Instance.User.SetViewedHelpForMachine(CurrentSlotMachine.Config.Name);

        if(helpReturnsToGame) {
            CurrentScreen.gameObject.SetActive(true);
            ActivateUI();
            UI.Modal = ModalMode.Off;
        } else {
            AchievementDialog.gameObject.SetActive(true);
            helpReturnsToGame = true;
        }
    }

    /// <summary>
    /// Hides the slot screen but keeps the background visible, and deactivates the UI.
    /// </summary>
    private void UI_OnDisplayingHelp() {
        CurrentScreen.gameObject.SetActive(false);
        Background.gameObject.SetActive(true);
        //achievements aren't interactable while help is up, same goes for progression notif (which does this).
        DeactivateUI();
    }
	
    /// <summary>
    /// Stops the slot animations, hides the slot screen and rebuilds the panel from the current
    /// user so its achievement progress is current.
    /// </summary>
    private void OnShowAchievements() {
        CurrentScreen.GetComponent<SlotMachineView>().StopAnimations(false);
        CurrentScreen.gameObject.SetActive(false);
        Background.gameObject.SetActive(true);
        DeactivateUI();
        AchievementDialog.Build(UserManager.Instance.User, GameConfig.Instance);
        AchievementDialog.gameObject.SetActive(true);
    }

    /// <summary>
    /// Also hides the progress meter and the tournament window. Clearing UIActive keeps Update from
    /// showing the window again.
    /// </summary>
    public void DeactivateUI() {
		UI.DeactivateUI();
        UIActive = false;
        if(InMachineProgressionEnabled) {
            ProgressMeter.gameObject.SetActive(false);
        }
        if(UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null) {
            UI.TournamentWindow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The tournament window reappears only when the config allows it and the tournament manager
    /// reports ready; otherwise Update shows it later.
    /// </summary>
    public void ActivateUI() {
		UI.ActivateUI();
        if(InMachineProgressionEnabled) {
            ProgressMeter.gameObject.SetActive(true);
        }
        UIActive = true;
		if(UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null && CanShowTournamentUI(CurrentSlotMachine.Config.Name) && PersistedLogicManager.Instance.TournamentManger.Ready) {
            UI.TournamentWindow.gameObject.SetActive(true);
		}
    }

	/// <summary>
	/// Awake runs before Start, so GameConfig is loaded before Start asks it about progressive and
	/// tournament configs. The config comes from the "Game" text asset under Resources.
	/// </summary>
	void Awake()
	{

		if(!GameConfig.Instance.Loaded) {
			TextAsset gameConfigText = Resources.Load("Game") as TextAsset;
			Stream gameStream = new MemoryStream(gameConfigText.bytes);
			GameConfig.Instance.LoadConfig(gameStream);
		}

	}

	/// <summary>
	/// Uses UI for cleanup and unhooking before the references are cleared at the end. It saves the
	/// user and returns the screen sleep timeout to the system setting, which autospin may have
	/// changed.
	/// </summary>
	void OnDestroy() {
        UI.CancelBigWin();
        UI.ClearLevelAnimation();
		UserManager.Instance.Save(true);
        UntieFromUI();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        SymbolViewPool.Instance.FlushAvailable();
        // Kills every running HOTween tween and destroys every HOTweenComponent in the scene, so
        // no tween keeps updating destroyed objects.
        HOTween.Kill();
        HOTweenComponent[] tweenComponents = FindObjectsOfType<HOTweenComponent>();
        foreach(HOTweenComponent comp in tweenComponents) {
            Destroy(comp);
        }

        // Cleans up the latest slot loader and clears both static references, so the next machine
        // starts from scratch.
        if(SlotLoader.LatestLoader != null) {
            SlotLoader.LatestLoader.Cleanup();
            SlotLoader.LatestLoader = null;
            SlotLoader.LatestMachine = null;
        }

        // Clearing these references lets the scene's assets be released once the scene is
        // unloaded.
        Screens = null;
        MainSlot = null;
        FreeSpinSlot = null;
        Bonus = null;
        Progressive = null;
        DoubleOrNothing = null;
        DoubleOrNothingPrefab = null;
        ReelPrefab = null;
        ProgressMeter = null;
        EnterAudio = null;
        Background = null;
        ArtSet = null;
        UI = null;
        AchievementDialog = null;
        CurrentScreen = null;
    }

    /// <summary>
    /// Works depth-first: each child is detached and its own subtree is destroyed first, and the
    /// object itself is destroyed last.
    /// </summary>
    private void RecurseDestroy(Transform obj) {
        while(obj.childCount > 0) {
            Transform next = obj.GetChild(0);
            next.parent = null;
            RecurseDestroy(next);
        }
        Destroy(obj.gameObject);
    }
	
	/// <summary>
	/// Makes Update push credits, win, bet and experience to the UI once, on the first frame after
	/// Start.
	/// </summary>
	private bool initRequired = true;
	/// <summary>
	/// Spins are accepted only after this time. It is set by LockSpinButton.
	/// </summary>
	private float ValidSpinTime;
    private float lastSpinClick;
    private bool spinDown;
	private double bet;
	/// <summary>
	/// On the first frame it reloads Bet from the user's stored bet amount. On every frame it shows
	/// the tournament window if it is hidden, the UI is active, tournaments are allowed, and the
	/// tournament manager is ready.
	/// </summary>
	void Update()
	{
		if(initRequired)
		{
			UI.UpdateCredits(UserManager.Instance.User.Credits, true);
			UI.UpdateWin(0, false, true);
			Bet = UserManager.Instance.User.BetAmount; //Force loading of prefs
			UI.UpdateExp(UserManager.Instance.User.Exp, true);
			initRequired = false;
		}

		if(UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null && CurrentSlotMachine != null && CurrentSlotMachine.Config != null && UIActive && !UI.TournamentWindow.gameObject.activeSelf && CanShowTournamentUI(CurrentSlotMachine.Config.Name) && PersistedLogicManager.Instance.TournamentManger.Ready)
		{
			UI.TournamentWindow.gameObject.SetActive (true);
		}
	}

    /// <summary>
    /// Shows the bet reminder when the bet is not the highest allowed bet and is under 5 percent of
    /// credits. For example, with 20000 credits a bet under 1000 qualifies.
    /// </summary>
    public void LoadingBetReminder()
    {
        var machine = CurrentSlotMachine;
        List<Bet> allowedBets = machine.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);

        if(Bet != allowedBets[allowedBets.Count - 1].BetAmount && Bet < UserManager.Instance.User.Credits * 0.05)
        {
            UI.ShowBetReminder(false);
        }
    }

    /// <summary>
    /// A one-pixel texture in the transition colour, alive only during SolidColorTransition. It
    /// starts out null, so OnGUI draws nothing even though FadeAlpha starts at 1.
    /// </summary>
    private Texture2D Fade;
    private float FadeAlpha = 1f;
    /// <summary>
    /// Draws the fade texture over the whole screen with 5 pixels of overlap on every side, using
    /// FadeAlpha as its opacity.
    /// </summary>
    void OnGUI() {
        if(Fade != null && FadeAlpha > 0f) {
            GUI.color = new Color(1,1,1,FadeAlpha);
            GUI.DrawTexture(new Rect(-5, -5, Screen.width+10, Screen.height+10), Fade);
        }

    }

    /// <summary>
    /// Slot screens first post a notice with their payline count; then any TransitionComplete
    /// subscribers are raised.
    /// </summary>
    public void RaiseTransitionComplete() {
        if(CurrentScreen is SlotMachineView) {
            UI.UpdateNotif("Playing " + (CurrentScreen as SlotMachineView).Config.Paylines.Count + " lines - Good Luck!");
        }

        if(TransitionComplete != null) {
            TransitionComplete(this, EventArgs.Empty);
        }
    }

    public void RaiseTransitionMidway() {
        if(TransitionMidway != null) {
            TransitionMidway(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Waits for the end of the frame before snapshotting. Both the current and the next screen
    /// need a SlotMachineView, because their drag input is switched off and their snapshots are
    /// taken through the flip camera.
    /// </summary>
    public IEnumerator StartFlipTransition(TransitionTarget target, ScreenBehavior nextScreen, TransitionType type, TransitionDialog dialog) {
        yield return new WaitForEndOfFrame();
        //the screen can't be taking input as it's flipping
        nextScreen.GetComponent<SlotMachineView>().DragModeEnabled = false;
        CurrentScreen.GetComponent<SlotMachineView>().DragModeEnabled = false;
		
        //get a snapshot of the current screen to use as the initial "flip card" above the current screen
        flipOrig = CurrentScreen.GetComponent<SlotMachineView>().TakeSnapshot(UI.FlipCamera);

		UI.FreeSpinSummaryDialog.SetActive(false);

        // Prepare the next screen to flip in
        ToggleVisibility(nextScreen, true);
        ToggleVisibility(CurrentScreen, false);

        // The next screen is shown only long enough to be snapshotted, then both screens are
        // hidden and only the two snapshot cards remain.
        flipNext = nextScreen.GetComponent<SlotMachineView>().TakeSnapshot(UI.FlipCamera);
        ToggleVisibility(nextScreen, false);
        ToggleVisibility(CurrentScreen, false);

        //Make the next screen look like it's already turned half way
        flipNext.transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
        flipNext.transform.localScale = new Vector3(0.5f, 0.5f, 1);

        //show the orignal flip card (the camera auto adjusts into position)
        flipOrig.SetActive(true);

        //time to flip! move the original half way to graphically display the user is now viewing the back of the card.
        HOTween.To(flipOrig.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(0.5f, 0.5f, 1)).OnComplete( () => {
            // Runs after the current card has shrunk to half scale over 0.5 seconds. The dialog
            // step then decides when EndFlipTransition runs.
            ShowTransitionDialog(target, nextScreen, type, dialog);
        }));

        yield return null; //allows the camera time to reposition
    }

	
    private GameObject flipOrig;
    private GameObject flipNext;
	/// <summary>
	/// Plays three 0.5-second steps in order: the old card turns a further 90 degrees and is
	/// destroyed, the new card turns 90 degrees to face the user, and the new card scales back to
	/// full size. Only then is the real screen shown, made current and given back drag input.
	/// </summary>
	public void EndFlipTransition(ScreenBehavior screen) {
        Sequence flipAnimation = new Sequence();

        //the original reading finishes rotating to the down position
        flipAnimation.Append(HOTween.To(flipOrig.transform, 0.5f, new TweenParms().Prop("rotation", Quaternion.Euler(new Vector3(0, 90, 0)), true).Ease(EaseType.Linear)));

        //remove the original "card", at this point, the flipNext is half already at 0 degrees
        flipAnimation.AppendCallback(() => {
            Destroy(flipOrig);
            flipNext.SetActive(true); // this preps the flipOrig to be in the down position, hidden from user
        });

        //the flipNext is now flipping the rest of the way so the final visual location is at 0 degrees
        flipAnimation.Append(HOTween.To(flipNext.transform, 0.5f, new TweenParms().Prop("rotation", Quaternion.Euler(new Vector3(0, 90, 0)), true).Ease(EaseType.Linear)));

        //flipNext is now back at its "normal" 0,0,0 perspective, we unloaded the large win notif and now scale it up again to normal size.
        flipAnimation.AppendCallback(() => {
            UI.UpdateLargeNotif(null);
        });
        flipAnimation.Append(HOTween.To(flipNext.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1))));


        //flipNext is done, destroy it and activate primary.
        flipAnimation.AppendCallback(() => {
            Destroy(flipNext);

            ToggleVisibility(screen, true);
            CurrentScreen = screen;
            CurrentScreen.GetComponent<SlotMachineView>().DragModeEnabled = true;
            RaiseTransitionComplete();
        });

        flipAnimation.Play();
	}
	
	/// <summary>
	/// Finds the screen whose state machine is the given instance, comparing by reference. It
	/// returns null if no screen matches.
	/// </summary>
	public ScreenBehavior LookupScreen(ScreenStateMachine screenSM) {
		foreach (ScreenBehavior screenbehv in Screens) {
			if(screenbehv.GetStateMachine() == screenSM) {
				return screenbehv;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Kills any camera tween first. The first switch picks the entrance effect for bonus,
	/// progressive and free-spin targets; any other target except Double picks the exit effect of
	/// whichever special screen is current.
	/// </summary>
	public void Transition(TransitionTarget target, TransitionType type, TransitionDialog dialog) {
        
        HOTween.Kill(UI.Camera.transform); //kill the screen change tween because we are doing a flip or hacky transition!

        //This allows us to trigger background effects as needed, this is a switch on trigger point:
        switch(target) {
            case TransitionTarget.Bonus:
                TriggerEffect(TriggerPoint.StartBonusEntrance);
                break;
            case TransitionTarget.Progressive:
                TriggerEffect(TriggerPoint.StartProgressiveEntrance);
                break;
            case TransitionTarget.FreeSpinSlot:
                TriggerEffect(TriggerPoint.StartFreeSpinEntrance);
                break;
            case TransitionTarget.Double:
                break;
            default:
                if(CurrentScreen == FreeSpinSlot) {
                    TriggerEffect(TriggerPoint.StartFreeSpinExit);
                } else if(CurrentScreen == Bonus) {
                    TriggerEffect(TriggerPoint.StartBonusExit);
                } else if(CurrentScreen == Progressive) {
                    TriggerEffect(TriggerPoint.StartProgressiveExit);
                }
                break;
        }

        // Bonus, progressive, free-spin and double targets map to their screens. Every other
        // target returns to MainSlot.
        ScreenBehavior nextScreen = null;
        switch(target) {
            case TransitionTarget.Bonus:
                nextScreen = Bonus;
                break;
            case TransitionTarget.Progressive:
                nextScreen = Progressive;
                break;
            case TransitionTarget.FreeSpinSlot:
                nextScreen = FreeSpinSlot;
                break;
			case TransitionTarget.Double:
                nextScreen = DoubleOrNothing;
                break;
            default:
                nextScreen = MainSlot;
                break;
        }

		// A flip starts as a coroutine and reaches ShowTransitionDialog after its first animation.
		// Other types go to the dialog step at once.
		if(type == TransitionType.Flip) {
            StartCoroutine(StartFlipTransition(target, nextScreen, type, dialog));
        } else {
			ShowTransitionDialog(target, nextScreen, type, dialog);
		}
	}

    /// <summary>
    /// With no dialog the transition completes at once. Otherwise the background is asked to show
    /// the matching transition art, the UI goes into dialog mode, and completion waits in
    /// TransitionApproveAction until UITransitionConfirm runs it.
    /// </summary>
    public void ShowTransitionDialog(TransitionTarget target, ScreenBehavior screen, TransitionType type, TransitionDialog dialog) {
        if(dialog != null) {
            if(dialog is TouchToBeginTransitionDialog) {
                switch(target) {
                    case TransitionTarget.Bonus:
                        Background.SendMessage("ShowBonusTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                    case TransitionTarget.Progressive:
                        Background.SendMessage("ShowProgressiveTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                    case TransitionTarget.FreeSpinSlot:
                        Background.SendMessage("ShowFreeSpinTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                }
                UI.Modal = ModalMode.Dialog;
                // For touch-to-begin dialogs, the shared transition dialog is shown and the
                // player's confirm, routed through UI.OnUITransitionConfirm, runs this action.
                TransitionApproveAction = () => {
                    CompleteTransition(screen, type);
                };
                UI.TransitionDialog.SetActive(true);
            } else if (dialog is PickRewardTransitionDialog) {
                switch(target) {
                    case TransitionTarget.Bonus:
                        Background.SendMessage("ShowBonusTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                    case TransitionTarget.Progressive:
                        Background.SendMessage("ShowProgressiveTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                    case TransitionTarget.FreeSpinSlot:
                        Background.SendMessage("ShowFreeSpinTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                }
                UI.Modal = ModalMode.Dialog;
                TransitionApproveAction = () => {
                    CompleteTransition(screen, type);
                };
                // Pick-reward dialogs do not use the shared transition dialog; they confirm by
                // themselves when they complete.
                dialog.OnComplete += () => {
                    UITransitionConfirm();
                };
            }
        } else {
            CompleteTransition(screen, type);
        }
    }

    /// <summary>
    /// Flip finishes its animation. The flash and fade types clear the large notice and run a
    /// solid-colour fade with their own timings. Any other type swaps screens instantly and resets
    /// the camera.
    /// </summary>
    public void CompleteTransition(ScreenBehavior screen, TransitionType type) {
        if(type == TransitionType.Flip) {
            EndFlipTransition(screen);
        } else if(type == TransitionType.FlashWhite) {
            UI.UpdateLargeNotif(null);
            StartCoroutine(SolidColorTransition(screen, new Color(1,1,1,1), 0.1f, 1f, 3f, 0));
        } else if(type == TransitionType.FlashWhiteFast) {
            UI.UpdateLargeNotif(null);
            StartCoroutine(SolidColorTransition(screen, new Color(1,1,1,1), 0.1f, 0.1f, 0.1f, 2f));
        } else if(type == TransitionType.FadeBlack) {
            UI.UpdateLargeNotif(null);
            StartCoroutine(SolidColorTransition(screen, new Color(0,0,0,1), 1f, 1f, 1f, 0));
        } else {
            UI.UpdateLargeNotif(null);
            for(int i=0; i<Screens.Length;++i) {
				ToggleVisibility(Screens[i], false);
			}
			ToggleVisibility(screen, true);
			CurrentScreen = screen;
			
			UI.Camera.transform.position = Vector3.zero;
            RaiseTransitionComplete();
        }
    }

	/// <summary>
	/// Fades a colour in over inTime seconds, swaps screens behind it, holds for waitTime, fades
	/// out over outTime, then waits completionWaitTime before raising TransitionComplete.
	/// FlashWhiteFast, for example, takes about 0.1, 0.1 and 0.1 seconds, then 2 more seconds.
	/// </summary>
	public IEnumerator SolidColorTransition(ScreenBehavior screen, Color color, float inTime, float waitTime, float outTime, float completionWaitTime, bool hideUI = false) {
        FadeAlpha = 0f;
        if(Fade != null) {
            Destroy(Fade);
        }
        Fade = new Texture2D(1,1);
        Fade.SetPixel(0,0,color);
        Fade.Apply();

        //fade in first screen then start the transition
        while(FadeAlpha < 1f) {
            // Each step adds the elapsed time divided by inTime, so alpha reaches 1 after about
            // inTime seconds. The value is then pinned to exactly 1.
            FadeAlpha += Time.deltaTime / inTime;
            yield return new WaitForFixedUpdate();
        }
        FadeAlpha = 1f;

        //switch the screens behind the current image
        Background.SendMessage("HideTransition", SendMessageOptions.DontRequireReceiver);
        // The modal dialog mode set by ShowTransitionDialog ends here, while the screen is fully
        // covered.
        UI.Modal = ModalMode.Off;
        
        RaiseTransitionMidway();
		
		for(int i=0; i<Screens.Length;++i) {
			ToggleVisibility(Screens[i], false);
		}
		ToggleVisibility(screen, true);
		CurrentScreen = screen;
		UI.Camera.transform.position = Vector3.zero;
        
        // Hidden behind the full-opacity colour while the new screen settles.
        yield return new WaitForSeconds(waitTime);

        while(FadeAlpha > 0f) {
            FadeAlpha -= Time.deltaTime / outTime;
            yield return new WaitForFixedUpdate();
        }
        FadeAlpha = 0f;
        Destroy(Fade);
        Fade = null;
        // Fade is cleared first, so OnGUI stops drawing before the completion wait begins.
        yield return new WaitForSeconds(completionWaitTime);

        RaiseTransitionComplete();
	}

    /// <summary>
    /// Blocks UISpin for delta seconds from now. For example, at Time.time 10 with a delta of 2,
    /// spins are ignored until after 12.
    /// </summary>
    public void LockSpinButton(float delta) {
        ValidSpinTime = Time.time + delta;
    }

    /// <summary>
    /// Stopping autospin on press means a short tap ends autospin without starting a new spin.
    /// HoldSpin decides whether the press becomes a new autospin.
    /// </summary>
    public void UISpin_Down() {
        spinDown = true;
        lastSpinClick = Time.time;
        StartCoroutine(HoldSpin());
        Autospinning = false; // stop autospinning while in the process of determining what the user is doing
    }
    /// <summary>
    /// A release spins once only if no autospin is running. A hold that already started autospin
    /// makes the release do nothing.
    /// </summary>
    public void UISpin_Up() {
        spinDown = false;
        if(!Autospinning) {
            UISpin();
        }
    }
    /// <summary>
    /// After one second it starts autospin only if the button is still down and this press is still
    /// the latest. A newer press within that second resets lastSpinClick and makes the older check
    /// fail.
    /// </summary>
    public IEnumerator HoldSpin() {
        yield return new WaitForSeconds(1);
        if(spinDown && Time.time - lastSpinClick >= 0.9) {
            Autospinning = true;
            UISpin();
        }
        yield return null;
    }

	/// <summary>
	/// Ignored until ValidSpinTime has passed. It clears the UI and hides both progressive
	/// toasters, but spins only when the current screen has a SlotMachineView.
	/// </summary>
	public void UISpin() {
        if(ValidSpinTime < Time.time) {
		    UI.ClearForSpin();
		    if(CurrentScreen != null && CurrentScreen.GetComponent<SlotMachineView>() != null) {
			    CurrentScreen.GetComponent<SlotMachineView>().Spin();
		    }
            UI.HideGreenProgressiveToaster();
            UI.HideRedProgressiveToaster();
        }
    }
    
	/// <summary>
	/// Set by ShowTransitionDialog and run once the player confirms, so each transition completes
	/// on the screen it chose.
	/// </summary>
	private Action TransitionApproveAction = null;
	public void UITransitionConfirm() {
        // stop auto spinning if in autospin mode
        Autospinning = false;

		UI.TransitionDialog.SetActive(false);
		TransitionApproveAction();
	}

	/// <summary>
	/// Snaps current to the largest allowed bet not above it, moves direction steps, clamps to the
	/// list, restyles the buttons, and returns the amount. With bets 100, 200, 500, 1000 and
	/// current 300, the snap gives index 1, and direction 1 returns 500.
	/// </summary>
	public double AdjustBet(int direction, double current = 0) {
		// A zero or negative current means the user's stored bet amount is used.
		if(current <= 0) { current = UserManager.Instance.User.BetAmount; }
		
		List<Bet> allowedBets = CurrentSlotMachine.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);
		int betIndex = 0;
        // The loop leaves betIndex on the last entry when every bet is at or below current, and on
        // -1 when even the first bet is larger.
        for(int i=0; i<allowedBets.Count; ++i) {
            if(allowedBets[i].BetAmount > current) {
                betIndex = i-1;
                break;
            }
			betIndex = i;
        }
		
		betIndex += direction;
		if(betIndex < 0) {
			// A bet below the smallest allowed one with no step becomes the minimum when the game
			// config defaults to the minimum bet, the maximum for users at level 1 or below, and
			// the minimum otherwise. Stepping below the list always gives the minimum.
			if(direction == 0) {
				if(GameConfig.Instance.DefaultMinBet()) {
					betIndex = 0;
				}
				else if(UserManager.Instance.User.Level.LevelNum <= 1) {
					betIndex = allowedBets.Count - 1;
				}
				else {
					betIndex = 0;
				}
			}
			else {
				betIndex = 0;
			}
		}
		else if(betIndex >= allowedBets.Count) {
			// Stepping past the top stays on the highest allowed bet, so a caller can detect the
			// top by an unchanged amount.
			betIndex = allowedBets.Count - 1;
		}

		// At either end of the list the matching button is greyed out, or hidden when it has no
		// sliced sprite.
		bool upEnabled = !(betIndex == allowedBets.Count-1);
		bool downEnabled = !(betIndex == 0);

		tk2dSlicedSprite add = UI.BetAddButton.GetComponentInChildren<tk2dSlicedSprite>();
		tk2dSlicedSprite subtract = UI.BetSubtractButton.GetComponentInChildren<tk2dSlicedSprite>();
		if(add != null)
			add.SetSprite (upEnabled ? "ui_button_no_chrome_blue" : "ui_button_no_chrome_gray");
		else
			UI.BetAddButton.gameObject.SetActive (upEnabled);
		if(subtract != null)
			subtract.SetSprite (downEnabled ? "ui_button_no_chrome_blue" : "ui_button_no_chrome_gray");
		else
			UI.BetSubtractButton.gameObject.SetActive (downEnabled);
		
		return allowedBets[betIndex].BetAmount;
	}

    /// <summary>
    /// Picks the allowed bet closest to 4 percent of credits. With 10000 credits the target is 400;
    /// among 100, 250 and 500 the distances are 300, 150 and 100, so 500 is chosen. The strict
    /// comparison keeps the lower bet on a tie.
    /// </summary>
    private double GetDefaultBet() {
        double currentBet = UserManager.Instance.User.BetAmount;
        double credits = UserManager.Instance.User.Credits;
        double targetBet = credits * 0.04;
		List<Bet> allowedBets = CurrentSlotMachine.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);
        
        //get the closest bet
        int mostClose = 0;
        double smallest = Math.Abs(targetBet - allowedBets[0].BetAmount); //assume first closest
		for(int i=0; i<allowedBets.Count; ++i) {
			double theBet = Math.Abs(targetBet - allowedBets[i].BetAmount);
			if(theBet < smallest)
            {
				mostClose = i;
				smallest = theBet;
			}
		}
		
		return allowedBets[mostClose].BetAmount;
	}
	
	/// <summary>
	/// Does nothing while UI adjustments are disallowed. Otherwise it clears animations and stops
	/// autospin, and the bet changes only while secondary UI is enabled.
	/// </summary>
	public void UIAddBet() {
		if(UI.UIAdjustmentsAllowed) {
            CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
            Autospinning = false;
			if(SecondaryUIEnabled) {

                var previousBet = Bet;
                var wasProgressive = IsQualifyingBet;
				Bet = UserManager.Instance.SetBet(AdjustBet(1));
                // The toaster shows only when the bet crosses the qualifying line. For example,
                // with a minimum of 500, going from 400 to 500 shows the green toaster.
                ModifyProgressiveUI(wasProgressive != IsQualifyingBet);

                // An unchanged bet means the top was already reached, so the reminder is shown
                // with true in that case.
                var betUnchanged = Bet == previousBet;
                UI.ShowBetReminder(betUnchanged);
			}
		}
	}
	
	/// <summary>
	/// Same flow as UIAddBet but one step down, with the reminder always passed false.
	/// </summary>
	public void UISubBet() {
		if(UI.UIAdjustmentsAllowed) {
            CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
            Autospinning = false;
			if(SecondaryUIEnabled) {
                var wasProgressive = IsQualifyingBet;
				Bet = UserManager.Instance.SetBet(AdjustBet(-1));
                ModifyProgressiveUI(wasProgressive != IsQualifyingBet);
                UI.ShowBetReminder(false);
			}
		}
	}
	
	public void LoadLobby() {
		UI.Modal = ModalMode.Off;
		Application.LoadLevel("LobbyLoader");
	}

	/// <summary>
	/// Null screens are ignored. Shown screens tell the background which screen is up by message,
	/// named by the screen's ScreenType, or "DoubleOrNothing" for the double-or-nothing view.
	/// </summary>
	public void ToggleVisibility(ScreenBehavior sb, bool value) {
		if(sb == null)
		{
			return;
		}
        // Pick-random bonus views reset when hidden and double-or-nothing views reset when shown.
        // Any other IBonusView, including those two in the opposite direction, resets on every
        // toggle.
        if(!value && sb is PickRandomBonusView) {
            (sb as PickRandomBonusView).Reset();
        } else if(value && sb is DoubleOrNothingView) {
            (sb as DoubleOrNothingView).Reset();
        } else if(sb is IBonusView) {
            (sb as IBonusView).Reset();
        }
		sb.gameObject.SetActive(value);
		if(value) {
			if(sb is DoubleOrNothingView) {
				Background.SendMessage("DoubleOrNothing", SendMessageOptions.DontRequireReceiver);
			} else {
				Background.SendMessage(sb.ScreenType, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

    /// <summary>
    /// The getter reads the flag from the current screen's SlotsStateMachine and returns false when
    /// there is no screen, view or such state machine.
    /// </summary>
    public bool Autospinning {
        get {
            if(CurrentScreen != null) {
                SlotMachineView view = CurrentScreen.GetComponent<SlotMachineView>();
                if(view != null) {
                    var stateMachine = view.GetStateMachine() as SlotsStateMachine;
                    if(stateMachine != null) {
                        return stateMachine.Autospinning;
                    }
                }
            }
            return false;
        }
        set {
            // Spin-button art, spin text and sleep handling change only when the state machine is
            // not an AutoSpinSlotsStateMachine. Turning autospin on keeps the device awake;
            // turning it off starts sleep re-enabling.
            if(CurrentScreen != null && !(CurrentScreen.GetComponent<SlotMachineView>().GetStateMachine() is AutoSpinSlotsStateMachine)) {
                if(value){
                    UI.SetSpinButtonArt("ui_button_no_chrome_blue");
                    UI.AutoSpinTextObject.SetActive(true);
                    UI.SpinTextObject.SetActive(false);
                    UI.CancelReenableSleep();
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;
                }
                else{
                    UI.SetSpinButtonArt("ui_button_no_chrome_green");
                    UI.SpinTextObject.SetActive(true);
                    UI.AutoSpinTextObject.SetActive(false);
                    UI.StartReenableSleep();
                }
            }
            (CurrentScreen.GetComponent<SlotMachineView>().GetStateMachine() as SlotsStateMachine).Autospinning = value;
        }
    }

    void OnApplicationQuit() {
        StatsManager.Instance.SessionEnd();
    }

    /// <summary>
    /// Pausing ends the stats session. Resuming starts a new one and collects incentives earned
    /// while away.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if(pauseStatus) {
            StatsManager.Instance.SessionEnd();
        } else {
            StatsManager.Instance.SessionStart();
            CheckIncentives();
        }
    }

    public void ShowAllPaylines() {
        if(CurrentScreen is SlotMachineView) {
            (CurrentScreen as SlotMachineView).ShowAllPaylines();
        }
    }

    /// <summary>
    /// The setter also scales the value of the "Exp" symbol to the new bet and the user's
    /// experience multiplier, then pushes the bet to the UI.
    /// </summary>
    public double Bet {
		get {
			return bet;
		}
		set {
			bet = value;
			if(CurrentScreen is SlotMachineView) {
				Payout p = (CurrentScreen as SlotMachineView).Config.Payouts.Find(_p => _p.Symbol.Name == "Exp");
				if(p != null) {
                    SymbolViewPool.Instance.ChangeExpValue(p.GetScaledPayout(value, UserManager.Instance.User, 1).Count * UserManager.Instance.GetExpMultiplier());
				}
			}
			UI.Bet = bet;
		}
	}

    /// <summary>
    /// Spins run at 0.3 times the normal duration only when the "QuickAutospin" experiment is 1,
    /// autospin is on, and the user chose quick autospin.
    /// </summary>
    public float SpinSpeedModifier {
        get {
            if(UserManager.Instance.GetExperiment("QuickAutospin") == 1 && Autospinning && UserManager.Instance.User.QuickAutoSpin) {
                return 0.3f;
            }
            return 1;
        }
    }

    public void DisplayFreeSpinDialog(double amount) {
        UI.DisplayFreeSpinDialog(amount);
        // Background audio is ducked for 5 seconds plus the value returned by playing the reward
        // summary sound.
        DuckBGAudio(5f + SlotsAudioManager.Instance.Play(Resources.Load("Audio/RewardSummaryDialog") as AudioClip));
    }

    public void DuckBGAudio(float time) {
        Background.SendMessage("DuckBGAudio", time, SendMessageOptions.DontRequireReceiver);
    }

	void UI_OnShakeScreen ()
	{
        CurrentScreen.Shake(0);
	}

    void UI_OnMusicPlayed(float obj)
    {
        DuckBGAudio(obj);
    }

	/// <summary>
	/// Collects pending incentives and stops scanning at the first reward that holds a "Credits"
	/// resource. In that case it refreshes the credit display and logs the event. The user is saved
	/// every time.
	/// </summary>
	public void CheckIncentives() {
        List<Incentive> rewarded = IncentiveManager.Instance.CollectRewards();

        bool getCreditsFromResources = false;
        // show alert when credits are rewarded (but not when spin credits are rewarded)
		foreach(Incentive i in rewarded) {
			if(i.Reward != null) {
                if(i.Reward.Count > 0) {
                    // iterate over the resources this incentive rewarded
                    foreach(Resource resource in i.Reward) {
                        if(resource.Name == "Credits") {
                            getCreditsFromResources = true;
                            break;
                        }
                    }
                    if(getCreditsFromResources) {
                        break;
                    }
                }
            }
		}
        if(getCreditsFromResources) {
            UI.UpdateCredits(UserManager.Instance.User.Credits, false);
            StatsManager.Instance.QuickEvent("Incentives_ReceivedCredits");
        }

		UserManager.Instance.Save(true);
	}

    public bool TryRateAppFlow(double winMultiplier) {
        return UI.TryRateAppFlow(winMultiplier);
    }

    void UI_OnDoubleOrNothing() {
        if(OnDoubleOrNothing != null) {
            OnDoubleOrNothing();
        }
    }

    /// <summary>
    /// The "DON" experiment set to 4 forces the double-or-nothing UI hidden whatever the caller
    /// asks.
    /// </summary>
    public void ToggleDoubleOrNothing(bool visible) {
        if(UserManager.Instance.GetExperiment("DON") == 4)
            visible = false;
        UI.ToggleDoubleOrNothing(visible);
    }

    /// <summary>
    /// Visibility is forced off when the user is not eligible, and an impression is logged only
    /// when the button is actually shown.
    /// </summary>
    public void ToggleWatchToEarn(bool visible) {
        if(!AdManager.Instance.EligableForWatchToEarn()) {
            visible = false;
        }
        UI.ToggleWatchToEarn(visible);
        if(visible) {
            AdManager.Instance.LogEvent("watchToEarnButtonImpression", "megabet");
        }
    }

    public void ShowWatchToEarnDialog() {
        WatchToEarnDialog dialog = UI.DialogManager.CreateDialog<WatchToEarnDialog>("WatchToEarnDialog");
        dialog.Init("afterBonus", false);
        UI.DialogManager.Queue(dialog, false);
    }

    public void ShowHelpDialog()
    {
        // UILogic is looked up again by type before the help dialog is built from the primary slot
        // config and art set. Its play button routes to UIHelpClosed.
        UI = (UILogic)FindObjectOfType(typeof(UILogic)); 
        HelpDialog helpDialog = UI.DialogManager.CreateDialog<HelpDialog>("LoadingPanel");
        helpDialog.BuildDialog(CurrentPrimarySlotConfig, ArtSet);
        helpDialog.OnPlayClicked += UIHelpClosed;
        UI.DialogManager.Queue(helpDialog, false);
    }

    /// <summary>
    /// Checks once a second for the whole life of this object and only ever hides the sale button;
    /// it never shows it again.
    /// </summary>
    IEnumerator SaleHUDButtonCheckCoroutine() {
        while(true) {
            if(SaleManager.Instance.ActiveSale == null) {
                UI.SaleHUDButton.gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Moves both the main and the free-spin slot views to the same position, skipping either one
    /// if it is null.
    /// </summary>
    public void ShiftSlotMachine(string position, bool animate = true) {
        if(MainSlot != null) {
            MainSlot.GetComponent<SlotMachineView>().SetPosition(position, animate);
        }
        if(FreeSpinSlot != null) {
            FreeSpinSlot.GetComponent<SlotMachineView>().SetPosition(position, animate);
        }
    }

    /// <summary>
    /// Sent by message, so a background without a TriggerEffects method is skipped.
    /// </summary>
    public void TriggerEffect(TriggerPoint trigger)
    {
        Background.SendMessage ("TriggerEffects", trigger, SendMessageOptions.DontRequireReceiver);
    }
}

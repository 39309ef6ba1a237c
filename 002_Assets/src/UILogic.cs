using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;
using Assets.SlotMachineLogic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

/// <summary>
/// The HUD and dialog root of the lobby and slot scenes, found with FindObjectOfType. It owns the
/// DialogManager (dialogs are parented to DialogLayer, with ModalBG behind them) and the toaster
/// queue, shows the player's credits, win, bet, experience and notices, and raises the events of
/// its buttons for GameLogic and LobbyLogic to act on.
/// HUD buttons only act while the UI is active and the modal mode lets the HUD take input (Off,
/// or UI).
/// </summary>
public class UILogic : MonoBehaviour
{
	public const string HighRollerUnlockText = "Congratulations! With {0} credits you have unlocked the Millionaire Deal!";
	public const string BetReminderNextLevelText = "Level up to unlock bigger bets!";

	// cameras, layers and roots
	public Camera Camera;
	public Camera FlipCamera;
	public GameObject DialogLayer;
	public GameObject ModalBG;
	public GameObject HUD;

	// HUD texts
	public tk2dTextMesh CreditsText;
	public tk2dTextMesh WinText;
	public tk2dTextMesh BetText;
	public tk2dTextMesh NotifText;
	public tk2dTextMesh LargeNotifText;
	public tk2dTextMesh BoardText;
	public tk2dTextMesh FreeSpinCountText;
	public tk2dTextMesh FireText;
	public tk2dTextMesh WaterText;
	public tk2dTextMesh LightningText;
	public tk2dTextMesh SaleHUDButtonText;

	// HUD buttons
	public tk2dUIItem SpinButton;
	public bool SpinHoldForAutospin = true;				// the spin button reports down/up (hold to autospin) instead of clicks
	public tk2dBaseSprite SpinButtonArt;
	public tk2dUIItem BetAddButton;
	public tk2dUIItem BetSubtractButton;
	public tk2dUIItem MenuButton;
	public tk2dUIItem QuestsButton;
	public tk2dUIItem LobbyButton;
	public tk2dUIItem AchievementButton;
	public tk2dUIItem SaleHUDButton;
	public tk2dUIItem DoubleOrNothingButton;
	public tk2dUIItem WatchToEarnButton;
	public tk2dUIItem TransitionConfirmButton;

	// HUD parts
	public GameObject SpinTextObject;
	public GameObject AutoSpinTextObject;
	public GameObject FreeSpinCountObject;
	public GameObject TransitionDialog;
	public GameObject FreeSpinSummaryDialog;
	public tk2dTextMesh FreeSpinSummaryText;
	public float FreeSpinSummaryTime = 5f;
	public GameObject LargeNotif;
	public LevelUI LevelUI;
	public MachineLevelUI MachineLevelUI;
	public GameObject AchievementUI;
	public tk2dSprite MachineHUD;
	public TournamentWindow TournamentWindow;
	public RateAppFlow RateAppFlow;
	public BigWin BigWin;
	public GameObject DoubleExpBanner;
	public BetTooltip BetReminder;
	public DooberEmitter SpinDooberEmitter;
	public DooberEmitter MachineCreditEmitter;
	public Vector3 TabletHUDScale = new Vector3(0.9f, 0.9f, 1f);

	// progressive jackpots
	public GameObject ProgressiveUI;
	public GameObject ProgressiveColoredUI;
	public GameObject ProgressiveRedUI;
	public tk2dTextMesh MiniJackpotText;
	public tk2dTextMesh MajorJackpotText;
	public tk2dTextMesh GrandJackpotText;
	public GameObject GreenProgressiveToaster;
	public GameObject RedProgressiveToaster;
	public tk2dTextMesh RedProgressiveToasterText;

	// prefabs
	public AchievementDialog AchievementsDialog;
	public FlyupText FlyupTextPrefab;
	public ToasterView ToasterPrefab;
	public ToasterView VIPToasterPrefab;
	public ToasterView ProgressiveToasterPrefab;
	public Vector3 ToasterStartPosition;
	public Vector3 ToasterEndPosition;
	public float CreditRollTime = 1.5f;
	public float ExpAnimationDelay = 0.5f;
	public float ReenableSleepDelay = 60f;

	public event Action OnUIMenuClicked;
	public event Action OnUIQuestsClicked;
	public event Action OnLevelUpDialogClosed;
	public event Action OnUISpin;
	public event Action OnUISpin_Down;
	public event Action OnUISpin_Up;
	public event Action OnUIAddBet;
	public event Action OnUISubBet;
	public event Action OnUITransitionConfirm;
	public event EventHandler OnGotoLobby;
	public event Action<string, string, bool> OnJumpToMachine;
	public event Action OnShakeScreen;
	public event Action OnDisplayingHelp;
	public event Action<float> OnMusicPlayed;
	public event Action OnSoundSettingsChanged;
	public event Action OnTournamentSettingsChanged;
	public event Action OnDoubleOrNothing;
	public event Action OnDialogBlockComplete;
	public event Action<string> OnRewardRedeemed;

	public DialogManager DialogManager { get; private set; }
	public ToasterManager Toaster { get; private set; }

	public ModalMode Modal { get; set; }
	public bool UIAdjustmentsAllowed { get; set; }
	public bool IsProgessiveEnabled { get; set; }
	public bool UIActive { get; private set; }

	private double bet;
	private double credits;
	private double win;
	private Tweener creditsTween;
	private Tweener winTween;
	private bool dialogBlockClosing;

	void Awake()
	{
		DialogManager = new DialogManager(this);
		Toaster = new ToasterManager(ToasterPrefab);
		Modal = ModalMode.Off;
		UIActive = true;

		if (RateAppFlow == null)
		{
			RateAppFlow = GetComponent<RateAppFlow>();
		}

		if (SpinButton != null)
		{
			if (SpinHoldForAutospin)
			{
				SpinButton.OnDown += SpinButton_OnDown;
				SpinButton.OnUp += SpinButton_OnUp;
			}
			else
			{
				SpinButton.OnClick += SpinButton_OnClick;
			}
		}
		if (BetAddButton != null)
		{
			BetAddButton.OnClick += BetAddButton_OnClick;
		}
		if (BetSubtractButton != null)
		{
			BetSubtractButton.OnClick += BetSubtractButton_OnClick;
		}
		if (MenuButton != null)
		{
			MenuButton.OnClick += MenuButton_OnClick;
		}
		if (QuestsButton != null)
		{
			QuestsButton.OnClick += QuestsButton_OnClick;
		}
		if (LobbyButton != null)
		{
			LobbyButton.OnClick += LobbyButton_OnClick;
		}
		if (SaleHUDButton != null)
		{
			SaleHUDButton.OnClick += SaleHUDButton_OnClick;
		}
		if (DoubleOrNothingButton != null)
		{
			DoubleOrNothingButton.OnClick += DoubleOrNothingButton_OnClick;
		}
		if (WatchToEarnButton != null)
		{
			WatchToEarnButton.OnClick += WatchToEarnButton_OnClick;
		}
		if (TransitionConfirmButton != null)
		{
			TransitionConfirmButton.OnClick += TransitionConfirmButton_OnClick;
		}
		if (BigWin != null)
		{
			BigWin.OnShakeScreen += BigWin_OnShakeScreen;
			BigWin.OnMusicPlayed += BigWin_OnMusicPlayed;
		}
		UserManager.Instance.QuestComplete += ShowQuestCompleteDialog;
	}

	void Update()
	{
		Toaster.Update();

		if (dialogBlockClosing)
		{
			dialogBlockClosing = false;
			if (!HasDialogBlock() && OnDialogBlockComplete != null)
			{
				OnDialogBlockComplete();
			}
		}
	}

	void OnDestroy()
	{
		UserManager.Instance.QuestComplete -= ShowQuestCompleteDialog;
		CancelReenableSleep();
		if (creditsTween != null)
		{
			creditsTween.Kill();
		}
		if (winTween != null)
		{
			winTween.Kill();
		}
	}

	// ---------------------------------------------------------------- button events

	/// <summary>
	/// Whether the HUD buttons may act now.
	/// </summary>
	public bool HUDInputAllowed
	{
		get { return UIActive && (Modal == ModalMode.Off || Modal == ModalMode.UI); }
	}

	private void SpinButton_OnDown()
	{
		if (HUDInputAllowed && OnUISpin_Down != null)
		{
			OnUISpin_Down();
		}
	}

	private void SpinButton_OnUp()
	{
		if (HUDInputAllowed && OnUISpin_Up != null)
		{
			OnUISpin_Up();
		}
	}

	private void SpinButton_OnClick()
	{
		if (HUDInputAllowed && OnUISpin != null)
		{
			OnUISpin();
		}
	}

	private void BetAddButton_OnClick()
	{
		if (HUDInputAllowed && OnUIAddBet != null)
		{
			OnUIAddBet();
		}
	}

	private void BetSubtractButton_OnClick()
	{
		if (HUDInputAllowed && OnUISubBet != null)
		{
			OnUISubBet();
		}
	}

	private void MenuButton_OnClick()
	{
		if (HUDInputAllowed && OnUIMenuClicked != null)
		{
			OnUIMenuClicked();
		}
	}

	private void QuestsButton_OnClick()
	{
		if (!HUDInputAllowed)
		{
			return;
		}
		if (OnUIQuestsClicked != null)
		{
			OnUIQuestsClicked();
		}
		QuestDialog quests = DialogManager.CreateDialog<QuestDialog>("QuestDialog");
		quests.Init();
		// QuestDialog.Close only hides its list and raises OnClose: the dialog is closed here.
		quests.OnClose += () =>
		{
			DialogManager.OnCloseDialog(quests);
			Destroy(quests.gameObject);
		};
		DialogManager.Queue(quests);
	}

	private void LobbyButton_OnClick()
	{
		if (HUDInputAllowed && OnGotoLobby != null)
		{
			OnGotoLobby(this, EventArgs.Empty);
		}
	}

	private void SaleHUDButton_OnClick()
	{
		if (HUDInputAllowed && SaleManager.Instance.ActiveSale != null)
		{
			ShowSaleDialog();
		}
	}

	private void DoubleOrNothingButton_OnClick()
	{
		if (HUDInputAllowed && OnDoubleOrNothing != null)
		{
			OnDoubleOrNothing();
		}
	}

	private void WatchToEarnButton_OnClick()
	{
		if (!HUDInputAllowed)
		{
			return;
		}
		WatchToEarnDialog dialog = DialogManager.CreateDialog<WatchToEarnDialog>("WatchToEarnDialog");
		dialog.Init("megabet", true);
		DialogManager.Queue(dialog, false);
	}

	private void TransitionConfirmButton_OnClick()
	{
		if (OnUITransitionConfirm != null)
		{
			OnUITransitionConfirm();
		}
	}

	private void BigWin_OnShakeScreen()
	{
		if (OnShakeScreen != null)
		{
			OnShakeScreen();
		}
	}

	private void BigWin_OnMusicPlayed(float length)
	{
		if (OnMusicPlayed != null)
		{
			OnMusicPlayed(length);
		}
	}

	public void NotifySoundSettingsChanged()
	{
		if (OnSoundSettingsChanged != null)
		{
			OnSoundSettingsChanged();
		}
	}

	// ---------------------------------------------------------------- HUD values

	private static string FormatAmount(double value)
	{
		return string.Format("{0:#,###0}", value);
	}

	/// <summary>
	/// The credits shown; setting it redraws the credits text.
	/// </summary>
	public double CreditsValue
	{
		get { return credits; }
		set
		{
			credits = value;
			if (CreditsText != null)
			{
				CreditsText.text = FormatAmount(value);
				CreditsText.Commit();
			}
		}
	}

	/// <summary>
	/// The win shown; setting it redraws the win text.
	/// </summary>
	public double WinValue
	{
		get { return win; }
		set
		{
			win = value;
			if (WinText != null)
			{
				WinText.text = FormatAmount(value);
				WinText.Commit();
			}
		}
	}

	/// <summary>
	/// Shows the credits, at once or rolling up (or down) from the value shown.
	/// </summary>
	public void UpdateCredits(double value, bool instant)
	{
		if (creditsTween != null)
		{
			creditsTween.Kill();
			creditsTween = null;
		}
		if (instant)
		{
			CreditsValue = value;
		}
		else
		{
			creditsTween = HOTween.To(this, CreditRollTime, new TweenParms()
				.Prop("CreditsValue", new PlugDouble(value))
				.Ease(EaseType.Linear)
				.OnComplete(() => { creditsTween = null; }));
		}
	}

	/// <summary>
	/// Shows the win; with delta the value is added to the win shown.
	/// </summary>
	public void UpdateWin(double value, bool delta, bool instant)
	{
		if (winTween != null)
		{
			winTween.Kill();
			winTween = null;
		}
		double target = delta ? win + value : value;
		if (instant)
		{
			WinValue = target;
		}
		else
		{
			winTween = HOTween.To(this, CreditRollTime, new TweenParms()
				.Prop("WinValue", new PlugDouble(target))
				.Ease(EaseType.Linear)
				.OnComplete(() => { winTween = null; }));
		}
	}

	public double Bet
	{
		get { return bet; }
		set
		{
			bet = value;
			if (BetText != null)
			{
				BetText.text = FormatAmount(value);
				BetText.Commit();
			}
		}
	}

	public void UpdateExp(double value, bool instant)
	{
		if (LevelUI == null)
		{
			return;
		}
		if (instant)
		{
			LevelUI.Exp = value;
		}
		else
		{
			LevelUI.StartAnimation(value, ExpAnimationDelay);
		}
	}

	public void UpdateMachineExp(double value, bool instant)
	{
		if (MachineLevelUI == null)
		{
			return;
		}
		if (instant)
		{
			MachineLevelUI.Exp = value;
		}
		else
		{
			MachineLevelUI.StartAnimation(value, ExpAnimationDelay);
		}
	}

	public void EnableMachineLevelUI(int rarity)
	{
		MachineLevelUI.Rarity = rarity;
		MachineLevelUI.gameObject.SetActive(true);
	}

	public void ClearLevelAnimation()
	{
		if (LevelUI != null)
		{
			LevelUI.ClearAnimations();
		}
	}

	/// <summary>
	/// Sends the diamonds of a spin from the spin button to the level bar.
	/// </summary>
	public void SpinExp(int numDoobers)
	{
		if (SpinDooberEmitter == null)
		{
			return;
		}
		SpinDooberEmitter.Target = LevelUI.Diamonds;
		SpinDooberEmitter.Emit(numDoobers, 0.3f, Rect.MinMaxRect(-40f, 40f, 40f, -40f));
	}

	public void UpdateNotif(string text)
	{
		if (NotifText != null)
		{
			NotifText.text = text ?? string.Empty;
			NotifText.Commit();
		}
	}

	/// <summary>
	/// Shows the large notice with a text, or hides it for null.
	/// </summary>
	public void UpdateLargeNotif(string text)
	{
		GameObject notif = LargeNotif != null ? LargeNotif : (LargeNotifText != null ? LargeNotifText.gameObject : null);
		if (notif == null)
		{
			return;
		}
		if (string.IsNullOrEmpty(text))
		{
			notif.SetActive(false);
			return;
		}
		notif.SetActive(true);
		LargeNotifText.text = text;
		LargeNotifText.Commit();
	}

	public void SetLargeNotifLocation(float y)
	{
		GameObject notif = LargeNotif != null ? LargeNotif : (LargeNotifText != null ? LargeNotifText.gameObject : null);
		if (notif == null)
		{
			return;
		}
		Vector3 pos = notif.transform.localPosition;
		pos.y = y;
		notif.transform.localPosition = pos;
	}

	public void SetSpinButtonArt(string spriteName)
	{
		tk2dBaseSprite art = SpinButtonArt != null ? SpinButtonArt : SpinButton.GetComponentInChildren<tk2dSlicedSprite>();
		if (art != null)
		{
			art.SetSprite(spriteName);
		}
	}

	private GameObject FreeSpinCount
	{
		get { return FreeSpinCountObject != null ? FreeSpinCountObject : FreeSpinCountText.gameObject; }
	}

	/// <summary>
	/// Shows the free spins left on the spin button in place of its text.
	/// </summary>
	public void ShowFreeSpinCount(int count)
	{
		SpinTextObject.SetActive(false);
		AutoSpinTextObject.SetActive(false);
		FreeSpinCount.SetActive(true);
		FreeSpinCountText.text = count.ToString();
		FreeSpinCountText.Commit();
	}

	/// <summary>
	/// Gives the spin button its text back: the autospin text while autospinning, else the spin
	/// text.
	/// </summary>
	public void HideFreeSpinCount(bool autospinning)
	{
		FreeSpinCount.SetActive(false);
		SpinTextObject.SetActive(!autospinning);
		AutoSpinTextObject.SetActive(autospinning);
	}

	/// <summary>
	/// After a bet change, shows the diamonds a spin now earns; when the bet could not go up, it
	/// first asks the player to level up for bigger bets.
	/// </summary>
	public void ShowBetReminder(bool betUnchanged)
	{
		if (BetReminder == null)
		{
			return;
		}
		User user = UserManager.Instance.User;
		double diamonds = user.Level.ExpSpinMultiplier * bet * UserManager.Instance.GetExpMultiplier();
		if (betUnchanged)
		{
			BetReminder.ShowLevel(user.Level.LevelNum + 1, diamonds);
		}
		else
		{
			BetReminder.ShowDiamonds(diamonds);
		}
	}

	public void ToggleDoubleOrNothing(bool visible)
	{
		if (DoubleOrNothingButton != null)
		{
			DoubleOrNothingButton.gameObject.SetActive(visible);
		}
	}

	public void ToggleWatchToEarn(bool visible)
	{
		if (WatchToEarnButton != null)
		{
			WatchToEarnButton.gameObject.SetActive(visible);
		}
	}

	public void AdjustForAspectRatio(bool tablet)
	{
		if (HUD != null)
		{
			HUD.transform.localScale = tablet ? TabletHUDScale : Vector3.one;
		}
	}

	public void ActivateUI()
	{
		UIActive = true;
		if (HUD != null)
		{
			HUD.SetActive(true);
		}
	}

	public void DeactivateUI()
	{
		UIActive = false;
		if (HUD != null)
		{
			HUD.SetActive(false);
		}
	}

	// ---------------------------------------------------------------- win board

	/// <summary>
	/// Clears what the last spin left on the HUD.
	/// </summary>
	public void ClearForSpin()
	{
		CancelInvoke("HideBoard");
		HideBoard();
		if (BetReminder != null)
		{
			BetReminder.Hide();
		}
		CancelBigWin();
	}

	/// <summary>
	/// Shows a win on the board for duration seconds and adds it to the win meter (or sets it,
	/// without delta). A big win counts up on the big-win banner over the whole time, with the
	/// credit roll-up sound when rollup is set.
	/// </summary>
	public void ShowBoardWin(double value, float duration, bool delta, bool bigWin, bool rollup)
	{
		UpdateWin(value, delta, false);

		if (bigWin && BigWin != null)
		{
			NumberTweenScript counter = BigWin.WinningText.GetComponent<NumberTweenScript>();
			if (counter == null)
			{
				counter = BigWin.WinningText.gameObject.AddComponent<NumberTweenScript>();
			}
			counter.Tween(0, value, duration * 0.8f);
			if (rollup)
			{
				SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
			}
		}
		else
		{
			ShowBoardText(FormatAmount(value), duration);
		}
	}

	public void ShowBoardText(string text, float duration)
	{
		if (BoardText == null)
		{
			return;
		}
		CancelInvoke("HideBoard");
		BoardText.gameObject.SetActive(true);
		BoardText.text = text;
		BoardText.Commit();
		Invoke("HideBoard", duration);
	}

	private void HideBoard()
	{
		if (BoardText != null)
		{
			BoardText.gameObject.SetActive(false);
		}
	}

	public void ShowBoardBigWin(float duration, BigWinType type, Action actionOnHit)
	{
		if (type == BigWinType.DoubleExp)
		{
			if (DoubleExpBanner != null)
			{
				CancelInvoke("HideDoubleExpBanner");
				DoubleExpBanner.SetActive(true);
				Invoke("HideDoubleExpBanner", duration);
			}
			if (actionOnHit != null)
			{
				actionOnHit();
			}
			return;
		}
		BigWin.gameObject.SetActive(true);
		BigWin.FireBigWin(duration, type, actionOnHit);
	}

	private void HideDoubleExpBanner()
	{
		DoubleExpBanner.SetActive(false);
	}

	public void CancelBigWin()
	{
		if (BigWin != null)
		{
			BigWin.CancelBigWin();
		}
	}

	public void DisplayFreeSpinDialog(double amount)
	{
		if (FreeSpinSummaryText != null)
		{
			FreeSpinSummaryText.text = FormatAmount(amount);
			FreeSpinSummaryText.Commit();
		}
		FreeSpinSummaryDialog.SetActive(true);
		CancelInvoke("HideFreeSpinSummary");
		Invoke("HideFreeSpinSummary", FreeSpinSummaryTime);
	}

	private void HideFreeSpinSummary()
	{
		FreeSpinSummaryDialog.SetActive(false);
	}

	// ---------------------------------------------------------------- progressive jackpots

	public void UpdateProgressiveUI(string machineName)
	{
		User user = UserManager.Instance.User;
		if (MiniJackpotText != null)
		{
			MiniJackpotText.text = string.Format("{0:n0}", user.GetJackpot(machineName, "MiniJackpot", 0d));
		}
		if (MajorJackpotText != null)
		{
			MajorJackpotText.text = string.Format("{0:n0}", user.GetJackpot(machineName, "MajorJackpot", 0d));
		}
		if (GrandJackpotText != null)
		{
			GrandJackpotText.text = string.Format("{0:n0}", user.GetJackpot(machineName, "GrandJackpot", 0d));
		}
	}

	public void ShowProgressiveUI()
	{
		if (ProgressiveUI != null)
		{
			ProgressiveUI.SetActive(true);
		}
	}

	public void HideProgressiveUI()
	{
		if (ProgressiveUI != null)
		{
			ProgressiveUI.SetActive(false);
		}
	}

	/// <summary>
	/// The jackpot panel in colour: the bet qualifies for the jackpots.
	/// </summary>
	public void SetProgressiveUIColored()
	{
		if (ProgressiveColoredUI != null)
		{
			ProgressiveColoredUI.SetActive(true);
		}
		if (ProgressiveRedUI != null)
		{
			ProgressiveRedUI.SetActive(false);
		}
	}

	/// <summary>
	/// The jackpot panel in red: the bet is below the jackpots' minimum.
	/// </summary>
	public void SetProgressiveUIRed()
	{
		if (ProgressiveColoredUI != null)
		{
			ProgressiveColoredUI.SetActive(false);
		}
		if (ProgressiveRedUI != null)
		{
			ProgressiveRedUI.SetActive(true);
		}
	}

	public void ShowGreenProgressiveToaster()
	{
		if (IsProgessiveEnabled && GreenProgressiveToaster != null)
		{
			GreenProgressiveToaster.SetActive(true);
		}
	}

	public void HideGreenProgressiveToaster()
	{
		if (GreenProgressiveToaster != null)
		{
			GreenProgressiveToaster.SetActive(false);
		}
	}

	public void ShowRedProgressiveToaster(double minBet)
	{
		if (!IsProgessiveEnabled || RedProgressiveToaster == null)
		{
			return;
		}
		if (RedProgressiveToasterText != null)
		{
			RedProgressiveToasterText.text = string.Format("Bet {0:n0} or more to win the jackpots!", minBet);
			RedProgressiveToasterText.Commit();
		}
		RedProgressiveToaster.SetActive(true);
	}

	public void HideRedProgressiveToaster()
	{
		if (RedProgressiveToaster != null)
		{
			RedProgressiveToaster.SetActive(false);
		}
	}

	// ---------------------------------------------------------------- toasters

	private void QueueToaster(ToasterConfig config, ToasterView prefab, TimeSpan defaultDuration)
	{
		if (config.ToasterPrefabOverride == null && prefab != null)
		{
			config.ToasterPrefabOverride = prefab;
		}
		if (config.StartPosition == Vector3.zero && config.EndPosition == Vector3.zero)
		{
			config.StartPosition = ToasterStartPosition;
			config.EndPosition = ToasterEndPosition;
		}
		if (config.Duration == TimeSpan.Zero)
		{
			config.Duration = defaultDuration;
		}
		Toaster.Queue(config);
	}

	public void ShowTopToaster(ToasterConfig config)
	{
		QueueToaster(config, null, TimeSpan.FromSeconds(3));
	}

	public void ShowProgressiveToaster(ToasterConfig config)
	{
		QueueToaster(config, ProgressiveToasterPrefab, TimeSpan.FromSeconds(4));
	}

	/// <summary>
	/// Queues the VIP progress toaster and returns its config, which dismisses it.
	/// </summary>
	public ToasterConfig ShowVIPToaster(ToasterConfig config)
	{
		QueueToaster(config, VIPToasterPrefab, TimeSpan.FromSeconds(4));
		return config;
	}

	// ---------------------------------------------------------------- dialogs and modal mode

	public void ShowModalBG()
	{
		if (ModalBG != null)
		{
			ModalBG.SetActive(true);
		}
	}

	/// <summary>
	/// Called by the DialogManager when its last open dialog has closed. OnDialogBlockComplete
	/// follows on the next Update, unless the DialogManager has opened the next queued dialog.
	/// </summary>
	public void HideModalBG()
	{
		if (ModalBG != null)
		{
			ModalBG.SetActive(false);
		}
		dialogBlockClosing = true;
	}

	/// <summary>
	/// Whether a dialog is open, so that the game waits for OnDialogBlockComplete.
	/// </summary>
	public bool HasDialogBlock()
	{
		return DialogManager.GetCurrentDialogs().Count > 0;
	}

	public GenericDialog ShowGenericDialog(string title, string text, Action onAction, bool showXButton)
	{
		GenericDialog dialog = DialogManager.CreateDialog<GenericDialog>("GenericDialog");
		dialog.Init(title, text, onAction, showXButton);
		DialogManager.Queue(dialog);
		return dialog;
	}

	public GenericTextDialog ShowGenericTextDialog(string text, Action onAction = null, Action onClose = null, bool showHeader = true, bool playSound = true, bool showXButton = false)
	{
		GenericTextDialog dialog = DialogManager.CreateDialog<GenericTextDialog>("GenericTextDialog");
		dialog.Init(text, onAction, onClose, showHeader, playSound, showXButton);
		DialogManager.Queue(dialog);
		return dialog;
	}

	public GenericTextDialog ShowHighRollerUnlockDialog(HighRollerConfig config)
	{
		string text = string.Format(HighRollerUnlockText, Util.CreditFormat(config.CreditAmount, false, false));
		return ShowGenericTextDialog(text, null, null, true, true, false);
	}

	/// <summary>
	/// The dialog for an achievement whose current quest was just completed; its collect button
	/// pays the quest's reward, and the credits shown follow.
	/// </summary>
	public void ShowQuestCompleteDialog(Achievement achievement)
	{
		QuestCompleteDialog dialog = DialogManager.CreateDialog<QuestCompleteDialog>("QuestCompleteDialog");
		dialog.Init(achievement);
		dialog.OnReward += () => UpdateCredits(UserManager.Instance.User.Credits, false);
		DialogManager.Queue(dialog);
	}

	/// <summary>
	/// The level-up dialog; OnLevelUpDialogClosed is raised when it is accepted, and its "go to
	/// machine" button jumps to the machine the level unlocked.
	/// </summary>
	public LevelUpV2Dialog ShowLevelUpDialog(Level level, bool hasNewBet, double newBet)
	{
		LevelUpV2Dialog dialog = DialogManager.CreateDialog<LevelUpV2Dialog>("LevelUpV2Dialog");
		dialog.Init(level, hasNewBet, newBet);
		dialog.OnComplete += (sender, e) =>
		{
			if (OnLevelUpDialogClosed != null)
			{
				OnLevelUpDialogClosed();
			}
		};
		dialog.OnGotoNewMachine += () =>
		{
			var bundles = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"));
			var machine = bundles.Find(m => m.Level == level.LevelNum);
			if (machine != null && OnJumpToMachine != null)
			{
				OnJumpToMachine(machine.Name, machine.LoadType, false);
			}
		};
		DialogManager.Queue(dialog);
		return dialog;
	}

	/// <summary>
	/// The out-of-credits offer: the two-package dialog when its config exists, else the plain
	/// one whose buy button opens the store.
	/// </summary>
	public void DisplayOutOfCreditsDialog()
	{
		if (Util.HasOOCv2Config())
		{
			OutOfCreditsDialogV2 dialog = DialogManager.CreateDialog<OutOfCreditsDialogV2>("OutOfCreditsDialogV2");
			dialog.Init(Purchase_OnPurchaseComplete);
			DialogManager.Queue(dialog);
		}
		else
		{
			OutOfCreditsDialog dialog = DialogManager.CreateDialog<OutOfCreditsDialog>("OutOfCreditsDialog");
			dialog.OnBuy += () => { ShowPurchaseDialog("ooCreditsDialog"); };
			DialogManager.Queue(dialog);
		}
	}

	/// <summary>
	/// The store: the VIP store where VIP is on, else the credit packages.
	/// </summary>
	public void ShowPurchaseDialog(string source)
	{
		if (VIPPurchaseDialog.CanShow())
		{
			ShowVIPPurchaseDialog(source);
			return;
		}
		PurchaseDialog dialog = DialogManager.CreateDialog<PurchaseDialog>("PurchaseDialogContainer");
		dialog.Setup(source, false);
		dialog.OnPurchaseComplete += Purchase_OnPurchaseComplete;
		DialogManager.Queue(dialog, false);
	}

	public VIPPurchaseDialog ShowVIPPurchaseDialog(string source)
	{
		VIPPurchaseDialog dialog = DialogManager.CreateDialog<VIPPurchaseDialog>("VIPPurchaseDialog");
		dialog.Initialize(source);
		dialog.OnPurchaseComplete += Purchase_OnPurchaseComplete;
		DialogManager.Queue(dialog);
		return dialog;
	}

	public VIPMemberDialog ShowVIPMemberDialog(bool isTierIncreased, Vector3 flyFrom)
	{
		VIPMemberDialog dialog = DialogManager.CreateDialog<VIPMemberDialog>("VIPMemberDialog");
		dialog.Init(isTierIncreased, flyFrom);
		DialogManager.Queue(dialog);
		return dialog;
	}

	/// <summary>
	/// The sale offer, with the store dialog its buttons buy through.
	/// </summary>
	public SaleDialog ShowSaleDialog()
	{
		SaleDialog saleDialog = DialogManager.CreateDialog<SaleDialog>("SaleDialog");
		PurchaseDialog purchaseDialog = DialogManager.CreateDialog<PurchaseDialog>("PurchaseDialogContainer");
		purchaseDialog.gameObject.SetActive(false);
		purchaseDialog.OnPurchaseComplete += Purchase_OnPurchaseComplete;
		saleDialog.Initialize(purchaseDialog);
		saleDialog.OnClosed += () =>
		{
			if (purchaseDialog != null)
			{
				Destroy(purchaseDialog.gameObject);
			}
		};
		DialogManager.Queue(saleDialog);
		return saleDialog;
	}

	public MenuDialog OpenMenu(string source)
	{
		MenuDialog menu = DialogManager.CreateDialog<MenuDialog>("MenuDialog");
		menu.Init(source);
		menu.OnClick += Menu_OnClick;
		menu.OnSoundSettingsChanged += NotifySoundSettingsChanged;
		menu.OnTournamentSettingsChanged += () =>
		{
			if (OnTournamentSettingsChanged != null)
			{
				OnTournamentSettingsChanged();
			}
		};
		DialogManager.Queue(menu);
		return menu;
	}

	private void Menu_OnClick(object sender, MenuEventArgs e)
	{
		switch (e.ClickAction)
		{
			case ClickAction.Purchase:
				ShowPurchaseDialog("menu");
				break;
			case ClickAction.Help:
				GameLogic game = (GameLogic)FindObjectOfType(typeof(GameLogic));
				if (game != null)
				{
					game.ShowHelpDialog();
				}
				if (OnDisplayingHelp != null)
				{
					OnDisplayingHelp();
				}
				break;
			case ClickAction.Map:
				if (OnGotoLobby != null)
				{
					OnGotoLobby(this, EventArgs.Empty);
				}
				break;
			case ClickAction.Support:
				UserManager.Instance.InvokeSupportEmail("Menu", null);
				break;
		}
	}

	private void Purchase_OnPurchaseComplete(object sender, EventArgs e)
	{
		UpdateCredits(UserManager.Instance.User.Credits, false);
	}

	/// <summary>
	/// Handler for a RedeemedCreditsDialog's close: shows the redeemed credits.
	/// </summary>
	public void RedeemedCreditsDialog_OnClose()
	{
		UpdateCredits(UserManager.Instance.User.Credits, false);
		if (OnRewardRedeemed != null)
		{
			OnRewardRedeemed("RedeemCreditsDialog");
		}
	}

	public bool TryRateAppFlow(double winMultiplier)
	{
		return RateAppFlow.TryFire(winMultiplier);
	}

	// ---------------------------------------------------------------- sleep

	/// <summary>
	/// Lets the screen sleep again once the player has been idle for a while after autospin.
	/// </summary>
	public void StartReenableSleep()
	{
		CancelInvoke("ReenableSleep");
		Invoke("ReenableSleep", ReenableSleepDelay);
	}

	public void CancelReenableSleep()
	{
		CancelInvoke("ReenableSleep");
	}

	private void ReenableSleep()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
}

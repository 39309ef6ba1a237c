// The HUD and dialog root (UILogic) on the Unity/tk2d stand-ins, built as the slot scene holds it: a root
// with the dialog layer, the modal background and the HUD's text meshes and buttons, left inactive until its
// inspector fields are set so that its Awake sees them, as in a loaded scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.SlotMachineLogic;
using Engine;
using UnityEngine;
using Xunit;

public class UITests : IDisposable
{
	readonly User user;

	/// <summary>
	/// Each test gets a fresh Host and a new user with 1,000 credits, installed as UserManager's
	/// user. EnsureSetup runs before the credits are set.
	/// </summary>
	public UITests()
	{
		Host.Reset();
		user = new User();
		user.EnsureSetup();
		user.Credits = 1000;
		UserManager.Instance.User = user;
	}

	public void Dispose()
	{
		Host.Reset();
	}


	/// <summary>
	/// Creates a named child under the parent and adds the component to it. SlotTests and
	/// QuestTests also use this helper and BuildUI.
	/// </summary>
	internal static T Add<T>(string name, Transform parent) where T : Component
	{
		return Tests.TestData.Child(name, parent).AddComponent<T>();
	}

	internal static UILogic BuildUI()
	{
		GameObject root = new GameObject("UI");
		root.SetActive(false);
		UILogic ui = root.AddComponent<UILogic>();
		ui.DialogLayer = Tests.TestData.Child("DialogLayer", root.transform);
		ui.ModalBG = Tests.TestData.Child("ModalBG", root.transform);
		// ModalBG starts hidden. The dialog test expects it to switch on while a dialog is queued
		// and off once the queue is empty.
		ui.ModalBG.SetActive(false);
		ui.HUD = Tests.TestData.Child("HUD", root.transform);
		Transform hud = ui.HUD.transform;
		ui.CreditsText = Add<tk2dTextMesh>("Credits", hud);
		ui.WinText = Add<tk2dTextMesh>("Win", hud);
		ui.BetText = Add<tk2dTextMesh>("Bet", hud);
		ui.SpinButton = Add<tk2dUIItem>("Spin", hud);
		ui.BetAddButton = Add<tk2dUIItem>("BetAdd", hud);
		ui.BetSubtractButton = Add<tk2dUIItem>("BetSubtract", hud);
		ui.QuestsButton = Add<tk2dUIItem>("Quests", hud);
		ui.SpinTextObject = Tests.TestData.Child("SpinText", hud);
		ui.AutoSpinTextObject = Tests.TestData.Child("AutoSpinText", hud);
		root.SetActive(true);
		return ui;
	}

	[Fact]
	public void UpdateCreditsRollsTheCreditsTextToTheValue()
	{
		UILogic ui = BuildUI();

		ui.UpdateCredits(12345, false);

		// After one frame the text must not show the final figure yet, which shows the value rolls
		// rather than jumps.
		Host.RunFrames(1);
		Assert.NotEqual("12,345", ui.CreditsText.text);
		// The roll time divided by the frame time, truncated, plus one frame. For example, 0.5 s
		// at 0.02 s per frame gives 25 frames plus 1, and the extra frame makes up for the
		// truncation.
		Host.RunFrames((int)(ui.CreditRollTime / Host.FrameTime) + 1);

		Assert.Equal("12,345", ui.CreditsText.text);
		Assert.Equal(12345, ui.CreditsValue);
	}

	[Fact]
	public void BetAddButtonRaisesBetUpInTheGame()
	{
		UILogic ui = BuildUI();
		Tests.TestData.LoadGameConfig();

		// the machine screen with its machine and state machine, as SlotMachineView.Start leaves them
		SlotConfig config;
		using (Stream stream = Tests.TestData.Open("Classic"))
			config = new SlotConfig(stream);
		// The 500 bet needs level 50, so 100 and 200 are the bets open to the starting user.
		config.OverrideBets(new List<Bet> {
			new Bet { BetAmount = 100, MinLevel = 1 },
			new Bet { BetAmount = 200, MinLevel = 1 },
			new Bet { BetAmount = 500, MinLevel = 50 },
		});
		SlotMachine machine = new SlotMachine(config);

		// the game, left inactive so that its scene start-up doesn't run
		GameObject gameObject = new GameObject("Game");
		gameObject.SetActive(false);
		GameLogic game = gameObject.AddComponent<GameLogic>();
		SlotMachineView view = Add<SlotMachineView>("MainSlot", gameObject.transform);
		view.Config = config;
		typeof(SlotMachineView).GetProperty("Machine").SetValue(view, machine);
		// StateMachine is a non-public instance field, so it can only be reached with these
		// binding flags.
		typeof(ScreenBehavior).GetField("StateMachine", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(view, new SlotsStateMachine(machine, user, view, game));
		game.Screens = new ScreenBehavior[] { view };
		game.MainSlot = view;
		game.CurrentScreen = view;
		game.UI = ui;
		game.SecondaryUIEnabled = true;
		ui.UIAdjustmentsAllowed = true;
		// Starting on the first bet, one add should give 200 on the user, the game and BetText
		// alike.
		user.BetAmount = 100;

		// as GameLogic.TieIntoUI subscribes it
		ui.OnUIAddBet += game.UIAddBet;
		ui.BetAddButton.SimulateClick();

		Assert.Equal(200, user.BetAmount);
		Assert.Equal(200, game.Bet);
		Assert.Equal("200", ui.BetText.text);
	}

	static void RegisterGenericDialogPrefab()
	{
		// Built by hand rather than with Wire. The sprite and text objects get a Renderer, and the
		// prefab is registered under the DialogPrefabs path the dialog manager loads from.
		GameObject prefab = Host.CreatePrefab("GenericDialog");
		GenericDialog dialog = prefab.AddComponent<GenericDialog>();
		dialog.Background = Add<tk2dSlicedSprite>("Background", prefab.transform);
		dialog.Background.gameObject.AddComponent<Renderer>();
		dialog.TitleText = Add<tk2dTextMesh>("Title", prefab.transform);
		dialog.TitleText.gameObject.AddComponent<Renderer>();
		dialog.BodyText = Add<tk2dTextMesh>("Body", prefab.transform);
		dialog.BodyText.gameObject.AddComponent<Renderer>();
		dialog.ActionButton = Add<tk2dUIItem>("Action", prefab.transform);
		dialog.XButton = Add<tk2dUIItem>("X", prefab.transform);
		Host.RegisterResource("DialogPrefabs/GenericDialog", prefab);
	}

	[Fact]
	public void GenericDialogsOpenOneAtATimeAndCloseThroughTheQueue()
	{
		UILogic ui = BuildUI();
		RegisterGenericDialogPrefab();
		bool firstActed = false;
		bool blockComplete = false;
		ui.OnDialogBlockComplete += () => blockComplete = true;

		// Both dialogs are queued in the same frame, yet only the first is active while the second
		// waits.
		GenericDialog first = ui.ShowGenericDialog("LOCKED", "First", () => firstActed = true, false);
		GenericDialog second = ui.ShowGenericDialog("", "Second", null, false);
		Host.RunFrames(1);

		Assert.Equal("First", first.BodyText.text);
		Assert.True(first.gameObject.activeSelf);
		Assert.False(second.gameObject.activeSelf);
		Assert.True(ui.ModalBG.activeSelf);
		Assert.True(ui.HasDialogBlock());

		first.ActionButton.SimulateClick();
		Host.RunFrames(1);

		Assert.True(firstActed);
		// This uses Unity's overloaded equality, which reports a destroyed object as equal to
		// null.
		Assert.True(first == null);
		Assert.True(second.gameObject.activeSelf);
		Assert.Equal(new List<DialogView> { second }, ui.DialogManager.GetCurrentDialogs());
		// The block-complete event has not fired yet, because a dialog is still queued; it fires
		// only after the last one closes.
		Assert.False(blockComplete);

		second.ActionButton.SimulateClick();
		Host.RunFrames(1);

		Assert.Empty(ui.DialogManager.GetCurrentDialogs());
		Assert.False(ui.ModalBG.activeSelf);
		Assert.True(blockComplete);
	}

	[Fact]
	public void AToasterQueuedWhileTheLastOneSlidesOutIsShown()
	{
		UILogic ui = BuildUI();
		// Wire fills the ToasterView's object fields with children, and the same prefab serves
		// both kinds of toaster.
		ToasterView prefab = Tests.TestData.Wire(Host.CreatePrefab("Toaster").AddComponent<ToasterView>());
		ui.VIPToasterPrefab = prefab;
		ui.ProgressiveToasterPrefab = prefab;

		// as the level-up dialog shows the VIP toaster and dismisses it when it closes
		ToasterConfig vip = ui.ShowVIPToaster(new ToasterConfig { Title = "VIP", IgnoreDuration = true });
		Host.RunFrames(10);
		ui.Toaster.DismissToaster(vip);
		// Two frames after dismissal the VIP toaster is still sliding out when the award toaster
		// is queued.
		Host.RunFrames(2);
		// as the persisted logic announces a tournament award, while the VIP toaster still slides out
		ui.ShowProgressiveToaster(new ToasterConfig { Title = "Award" });
		// About one second of frames. The test expects just one ToasterView left, and that it
		// shows "Award".
		Host.RunFrames((int)(1f / Host.FrameTime));

		ToasterView shown = Assert.Single(UnityEngine.Object.FindObjectsOfType<ToasterView>());
		Assert.Equal("Award", shown.TitleText.text);
	}
}

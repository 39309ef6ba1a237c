// Entering a machine from the lobby and playing it on the Unity/tk2d stand-ins: the Slot scene's objects (the UI,
// the SlotLoader with its inspector fields, the LoadTarget the lobby leaves) and the "ClassicMachine" prefab are
// built as the scene and the prefab hold them, with only what the scripts touch; then frames run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Engine;
using UnityEngine;
using Xunit;
using static UITests;
using Object = UnityEngine.Object;

public class SlotTests : IDisposable
{
	readonly User user;
	readonly StringWriter errors = new StringWriter();	// what the scripts log as errors and exceptions
	readonly TextWriter stderr = Console.Error;

	public SlotTests()
	{
		Console.SetError(errors);
		user = Tests.TestData.StartGame();
		UserManager.Instance.SetExperimentOverrides(new List<Experiment>());	// no experiment on, as before a config is read
		GameStateMachine.Instance.CurrentState = null;	// the game's state as the lobby leaves it
		GameStateMachine.Instance.TransitionTo(new LobbyGameState());
	}

	public void Dispose()
	{
		Host.Reset();
		SlotLoader.LatestLoader = null;
		UserManager.Instance.SetExperimentOverrides(new List<Experiment>());
		Console.SetError(stderr);
	}

	static SlotMachineView Slot(string config, Transform parent)
	{
		SlotMachineView view = Add<SlotMachineView>(config, parent);
		view.SlotConfigName = config;
		view.MachineName = "Classic";
		view.Content = Tests.TestData.Child("Content", view.transform);
		view.DooberSpawnerPrefab = Host.CreatePrefab("DooberSpawner");
		view.DooberSpawnerPrefab.AddComponent<DooberEmitter>();
		view.HighlightEffect = Host.CreatePrefab("Highlight");
		view.HighlightEffect.AddComponent<Highlight>();
		return view;
	}

	static GameObject Sprite(string name, Transform parent)
	{
		GameObject go = Add<tk2dClippedSprite>(name, parent).gameObject;
		go.AddComponent<Renderer>();
		return go;
	}

	// the reel and the symbol it shows, as their prefabs hold them
	static GameObject ReelPrefab()
	{
		GameObject symbolPrefab = Host.CreatePrefab("Symbol");
		SymbolView symbol = symbolPrefab.AddComponent<SymbolView>();
		symbol.SymbolImage = Sprite("Image", symbolPrefab.transform);
		symbol.SymbolBG = Sprite("BG", symbolPrefab.transform);
		symbol.GrantIcon = Sprite("GrantIcon", symbolPrefab.transform).GetComponent<tk2dClippedSprite>();
		symbol.SymbolFlair = Tests.TestData.Child("Flair", symbolPrefab.transform);
		symbol.PrimaryText = Add<tk2dTextMesh>("Primary", symbolPrefab.transform);
		symbol.SecondaryText = Add<tk2dTextMesh>("Secondary", symbolPrefab.transform);

		GameObject reel = Host.CreatePrefab("Reel");
		reel.AddComponent<ReelView>().SymbolPrefab = symbolPrefab;
		return reel;
	}

	// The Slot scene as the lobby's LoadSlot leaves it, with the machine prefab that SlotLoader loads; runs frames
	// until the machine is built.
	static GameLogic EnterClassic()
	{
		LoadTarget target = new GameObject("LoadTarget").AddComponent<LoadTarget>();
		target.MachineName = "Classic";
		target.LoadType = "Local";
		UILogic ui = UITests.BuildUI();
		new GameObject("PersistedElements").AddComponent<PersistedLogicManager>();
		ui.Camera = Add<Camera>("Camera", ui.transform);
		ui.FireText = Add<tk2dTextMesh>("Fire", ui.HUD.transform);
		ui.WaterText = Add<tk2dTextMesh>("Water", ui.HUD.transform);
		ui.LightningText = Add<tk2dTextMesh>("Lightning", ui.HUD.transform);
		ui.AchievementUI = Tests.TestData.Child("AchievementUI", ui.HUD.transform);
		ui.MachineHUD = Add<tk2dSprite>("MachineHUD", ui.HUD.transform);
		ui.SaleHUDButton = Add<tk2dUIItem>("SaleHUDButton", ui.HUD.transform);
		ui.RateAppFlow = ui.gameObject.AddComponent<RateAppFlow>();
		ui.LevelUI = Add<LevelUI>("LevelUI", ui.HUD.transform);
		ui.LevelUI.LevelBar = Add<tk2dClippedSprite>("Bar", ui.LevelUI.transform);
		ui.LevelUI.LevelBrightBar = Add<tk2dClippedSprite>("BrightBar", ui.LevelUI.transform);
		ui.LevelUI.LevelGlowBar = Add<tk2dSlicedSprite>("GlowBar", ui.LevelUI.transform);
		ui.LevelUI.LevelText = Add<tk2dTextMesh>("Level", ui.LevelUI.transform);

		// the screens come before the game in the prefab, so that their Start builds the machines before GameLogic's
		GameObject prefab = Host.CreatePrefab("ClassicMachine");
		SlotMachineView main = Slot("Classic", prefab.transform);
		main.IsPrimarySlot = true;
		SlotMachineView freeSpins = Slot("ClassicFreeSpin", prefab.transform);
		PickRandomBonusView bonus = Add<PickRandomBonusView>("Bonus", prefab.transform);
		bonus.ConfigName = "PickRandomBonus";
		bonus.Items = new tk2dUIItem[0];
		bonus.WinningText = Add<tk2dTextMesh>("Winnings", bonus.transform);
		GameLogic game = Add<GameLogic>("Game", prefab.transform);
		game.Background = Add<tk2dSprite>("Background", prefab.transform).gameObject.AddComponent<BGManager>();
		foreach (FieldInfo field in typeof(BGManager).GetFields())
		{
			if (field.FieldType == typeof(GameObject[]))
				field.SetValue(game.Background, new GameObject[0]);
			else if (field.FieldType == typeof(AudioSource))
				field.SetValue(game.Background, Add<AudioSource>(field.Name, game.Background.transform));
		}
		main.GameLogic = freeSpins.GameLogic = bonus.GameLogic = game;
		game.MainSlot = main;
		game.FreeSpinSlot = freeSpins;
		game.Bonus = bonus;
		game.Screens = new ScreenBehavior[] { main, freeSpins, bonus, null };
		Host.RegisterResource("ClassicMachine", prefab);
		Tests.TestData.Dialog<HelpDialog>("LoadingPanel");	// the machine's help, which a new player sees first

		SlotLoader loader = InactiveLoader();
		GameObject loaderObject = loader.gameObject;
		loader.ReelPrefab = ReelPrefab();
		DoubleOrNothingView doubleOrNothing = Host.CreatePrefab("DoubleOrNothing").AddComponent<DoubleOrNothingView>();
		doubleOrNothing.CardSprite = Add<tk2dSprite>("Card", doubleOrNothing.transform);
		doubleOrNothing.ResultText = Add<tk2dTextMesh>("Result", doubleOrNothing.transform);
		loader.DoubleOrNothingPrefab = doubleOrNothing;
		loaderObject.SetActive(true);

		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<GameLogic>() != null, 100));
		return Object.FindObjectOfType<GameLogic>();
	}

	// The Slot scene's loader object, made inactive so that its fields are set before it wakes.
	static SlotLoader InactiveLoader()
	{
		GameObject loaderObject = new GameObject("SlotLoader");
		loaderObject.SetActive(false);
		SlotLoader loader = loaderObject.AddComponent<SlotLoader>();
		loader.Progress = Add<LoadingBar>("Progress", loaderObject.transform);
		loader.Progress.HighlightSprite = Add<tk2dSlicedSprite>("Highlight", loader.Progress.transform);
		loader.LoadCam = Add<Camera>("LoadCam", loaderObject.transform);
		return loader;
	}

	// The Slot scene with only its loader and the LoadTarget the lobby leaves; returns the level the loader asks for.
	static string Load(string machine, string loadType)
	{
		LoadTarget target = new GameObject("LoadTarget").AddComponent<LoadTarget>();
		target.MachineName = machine;
		target.LoadType = loadType;
		SlotLoader loader = InactiveLoader();
		GameObject loaderObject = loader.gameObject;
		string asked = null;
		Action<string> onLevel = level => asked = level;
		Host.LevelRequested += onLevel;
		loaderObject.SetActive(true);
		Host.RunUntil(() => asked != null, 200);
		Host.LevelRequested -= onLevel;
		return asked;
	}

	[Fact]
	public void ALocalMachineWithoutItsPrefabSendsThePlayerBackToTheLobbyLoader()
	{
		Assert.Equal("LobbyLoader", Load("Classic3", "Local"));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void AMachineWhoseDownloadFailsTwiceReturnsToTheLobbyLoaderBothTimes()
	{
		Assert.Equal("LobbyLoader", Load("Classic", "Remote"));
		Assert.Equal("LobbyLoader", Load("Classic", "Remote"));
	}

	[Fact]
	public void EnteringClassicFromTheLobbysLoadTargetBuildsItsMachineAndReels()
	{
		GameLogic game = EnterClassic();

		SlotMachineView main = (SlotMachineView)game.MainSlot;
		Assert.Equal("Classic", game.CurrentSlotMachine.Config.Name);
		Assert.Equal(5, main.Reels.Count);
		Assert.IsType<PlayingGameState>(GameStateMachine.Instance.CurrentState);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void ASpinButtonClickOnClassicDebitsTheBetAndCreditsTheWin()
	{
		GameLogic game = EnterClassic();
		((HelpDialog)game.UI.DialogManager.GetCurrentDialogs()[0]).PlayButton.SimulateClick();
		SlotsStateMachine slot = (SlotsStateMachine)game.MainSlot.GetStateMachine();
		double credits = user.Credits;

		game.UI.SpinButton.SimulateClick();

		Assert.NotNull(slot.LastSpin);
		Assert.Equal(credits - game.Bet + slot.LastSpin.AllWinnings().SumResource("Credits"), user.Credits);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void ALevelUpShowsItsReward()
	{
		UILogic ui = UITests.BuildUI();
		Tests.TestData.Dialog<LevelUpV2Dialog>("LevelUpV2Dialog");

		foreach (Level level in GameConfig.Instance.Levels)
			Assert.NotEmpty(ui.ShowLevelUpDialog(level, true, 500).RewardTextMiddle.text);
	}

	[Fact]
	public void ClassicIsProgressiveWithTheShippedConfig()
	{
		// as PreLobbyLogic reads the local config
		RemoteConfig config = new RemoteConfig();
		config.LoadFromDisk();
		UserManager.Instance.SetExperimentOverrides(config.ExperimentOverrides);

		Assert.True(GameLogic.IsMachineProgressive("Classic"));
	}

	[Fact]
	public void AMachineBackgroundWithoutBonusMusicStartsSilentForAPlayerWhoMutedMusic()
	{
		user.MuteMusic = true;
		// a machine prefab's background that leaves the bonus music unassigned
		GameObject background = new GameObject("Background");
		background.SetActive(false);
		background.AddComponent<tk2dSprite>();
		BGManager bg = background.AddComponent<BGManager>();
		bg.SlotMusic = Add<AudioSource>("SlotMusic", background.transform);
		bg.FreeSpinMusic = Add<AudioSource>("FreeSpinMusic", background.transform);
		bg.ProgressiveMusic = Add<AudioSource>("ProgressiveMusic", background.transform);
		background.SetActive(true);
		Host.RunFrames(1);

		Assert.Equal(0f, bg.SlotMusic.volume);
		Assert.Equal(0f, bg.ProgressiveMusic.volume);
		Assert.Equal("", errors.ToString());
	}
}

// Each bonus round run through its state machine, the project's own view and the engine's machine on the
// Unity/tk2d stand-ins, without a scene: the test builds the objects the view's prefab would hold, presses
// its buttons, and checks that the award the engine computed ends up credited to the user.
// The rounds read their workbooks from 002_Assets/Resources (<ConfigName>.bytes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Engine;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BonusTests : IDisposable
{
	const double StartCredits = 100000;
	const double Bet = 100;

	readonly User user;
	readonly GameLogic game;
	bool completed;

	public BonusTests()
	{
		Host.Reset();
		// the game workbook (levels, jackpots), which GameLogic's Awake loads in the game
		if (!GameConfig.Instance.Loaded)
			GameConfig.Instance.LoadConfig(new MemoryStream((Resources.Load("Game") as TextAsset).bytes));
		user = new User();
		user.EnsureSetup();
		user.Credits = StartCredits;
		user.BetAmount = Bet;
		user.LastBundleConfig = new BundleConfig(new MemoryStream((Resources.Load("Bundles") as TextAsset).bytes));
		UserManager.Instance.User = user;

		// the game the rounds report their summary to; left inactive so that its scene start-up doesn't run
		GameObject gameObject = new GameObject("Game");
		gameObject.SetActive(false);
		game = gameObject.AddComponent<GameLogic>();
		game.UI = gameObject.AddComponent<UILogic>();
		game.UI.FreeSpinSummaryDialog = new GameObject("Summary");
		GameObject background = new GameObject("Background");
		background.SetActive(false);
		game.Background = background.AddComponent<BGManager>();
	}

	public void Dispose()
	{
		Host.Reset();
	}


	static tk2dTextMesh Text(string name, Transform parent)
	{
		return Tests.TestData.Child(name, parent).AddComponent<tk2dTextMesh>();
	}

	static tk2dSprite Sprite(string name, Transform parent)
	{
		return Tests.TestData.Child(name, parent).AddComponent<tk2dSprite>();
	}

	static tk2dUIItem Button(string name, Transform parent)
	{
		GameObject go = Tests.TestData.Child(name, parent);
		go.AddComponent<tk2dSprite>();
		return go.AddComponent<tk2dUIItem>();
	}

	// the player picks the first item still on show
	static void ClickFirstShown(IEnumerable<tk2dUIItem> items)
	{
		tk2dUIItem item = items.FirstOrDefault(i => i.gameObject.activeSelf);
		if (item != null)
			item.SimulateClick();
	}

	static tk2dUIItem[] Buttons(string name, int count, Transform parent)
	{
		return Enumerable.Range(0, count).Select(i => Button(name + i, parent)).ToArray();
	}

	// the result marker the pick views put over a picked item: a sprite with a text
	static GameObject ResultPrefab()
	{
		GameObject prefab = Host.CreatePrefab("Result");
		prefab.AddComponent<Renderer>();
		prefab.AddComponent<tk2dSprite>();
		Text("Value", prefab.transform).gameObject.AddComponent<Renderer>();
		return prefab;
	}

	T View<T>(string config) where T : BonusView
	{
		T view = new GameObject(typeof(T).Name).AddComponent<T>();
		view.ConfigName = config;
		view.MachineName = "Test";
		view.GameLogic = game;
		return view;
	}

	// Starts the round the way BonusGameState does, once the view's Start has built its state machine.
	BonusStateMachine Begin(BonusView view, BaseState first)
	{
		Host.RunFrames(1);
		BonusStateMachine machine = (BonusStateMachine)view.GetStateMachine();
		machine.View.OnComplete += () => completed = true;
		if (machine.CurrentState != null)
		{
			machine.CurrentState.ExitState();
			machine.CurrentState = null;
		}
		machine.TransitionTo(first);
		return machine;
	}

	void PlayUntilComplete(Action step)
	{
		Assert.True(Host.RunUntil(() => { if (!completed) step(); return completed; }, 20000));
	}

	void AssertCredited(BonusStateMachine machine)
	{
		Assert.Equal(StartCredits + machine.TotalWinnings, user.Credits);
	}

	// the wheel view as its prefab holds it
	WheelBonusView WheelView()
	{
		WheelBonusView view = View<WheelBonusView>("WheelBonus");
		Transform root = view.transform;
		GameObject number = Host.CreatePrefab("Number");
		number.AddComponent<tk2dTextMesh>();
		view.Spinner = Tests.TestData.Child("Spinner", root).AddComponent<WheelSpinner>();
		view.Spinner.AdjustToScreen = false;
		view.Spinner.NumberPrefab = number.GetComponent<tk2dTextMesh>();
		view.Spinner.SpinDoinker = Tests.TestData.Child("Doinker", root);
		view.Spinner.WheelContainer = Tests.TestData.Child("Wheel", root);
		view.Steps = Enumerable.Range(0, 12).Select(i =>
		{
			WheelBonusStep step = Tests.TestData.Child("Step" + i, root).AddComponent<WheelBonusStep>();
			step.gameObject.AddComponent<tk2dSlicedSprite>();
			step.LeftBracket = Sprite("Left", step.transform);
			step.RightBracket = Sprite("Right", step.transform);
			step.Value = Text("Value", step.transform);
			step.Skull = Tests.TestData.Child("Skull", step.transform);
			return step;
		}).ToArray();
		view.StartStep = Tests.TestData.Child("Start", root);
		view.WinningText = Text("Winnings", root);
		return view;
	}

	// the player flicks the wheel whenever it waits for a spin
	void SpinUntilComplete(WheelBonusView view)
	{
		PlayUntilComplete(() =>
		{
			if (view.Spinner.DragModeEnabled)
				view.Spinner.DragSpin(-301f);
		});
	}

	[Fact]
	public void WheelRoundCreditsTheStepsWon()
	{
		WheelBonusView view = WheelView();

		BonusStateMachine machine = Begin(view, new WheelGameState());

		SpinUntilComplete(view);
		Assert.True(machine.TotalWinnings > 0);
		AssertCredited(machine);
	}

	// A wheel whose config stakes the ante the machine's spins collected pays its steps on that ante, not on the
	// bet the player has on now.
	[Fact]
	public void WheelRoundOnTheAntePaysTheStepsOnTheAnte()
	{
		const double Ante = 250;
		WheelBonusView view = WheelView();
		user.GetResource("BonusFragmentClassicAnte").Count = Ante;
		Host.RunFrames(1);
		((WheelBonusMachine)((BonusStateMachine)view.GetStateMachine()).Machine).Config.UseAnteResource = true;

		BonusStateMachine machine = Begin(view, new WheelGameState());
		// the steps the engine drew, as the round hands them to the view
		double stepsWon = ((Queue<WheelResult>)typeof(WheelBonusView).GetField("Results", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).Sum(r => r.Winning);

		SpinUntilComplete(view);
		Assert.Equal(stepsWon * Ante, machine.TotalWinnings);
		Assert.Equal(0, user.GetResource("BonusFragmentClassicAnte").Count);
		AssertCredited(machine);
	}

	[Fact]
	public void PickRandomRoundCreditsThePicks()
	{
		PickRandomBonusView view = View<PickRandomBonusView>("PickRandomBonus");
		view.Items = Buttons("Pot", 12, view.transform);
		view.WinningText = Text("Winnings", view.transform);
		view.ResultPrefab = ResultPrefab();
		view.RewardScale = 1;

		BonusStateMachine machine = Begin(view, new PickRandomGameState());

		PlayUntilComplete(() => ClickFirstShown(view.Items));
		Assert.True(machine.TotalWinnings > 0);
		AssertCredited(machine);
	}

	[Fact]
	public void FindPairRoundCreditsThePair()
	{
		FindPairBonusView view = View<FindPairBonusView>("FindPairBonus");
		view.Items = Buttons("Tile", 12, view.transform);
		view.WinningText = Text("Winnings", view.transform);
		view.ResultPrefab = ResultPrefab();
		view.RewardScale = 1;

		BonusStateMachine machine = Begin(view, new FindPairGameState());

		PlayUntilComplete(() => ClickFirstShown(view.Items));
		Assert.True(machine.TotalWinnings > 0);
		AssertCredited(machine);
	}

	HiLoBonusView HiLoView()
	{
		HiLoBonusView view = View<HiLoBonusView>("HiLoBonus");
		Transform root = view.transform;
		view.RewardAmounts = Enumerable.Range(0, 7).Select(i =>
		{
			GameObject row = Tests.TestData.Child("Reward" + i, root);
			Sprite("Frame", row.transform);
			Text("Amount", row.transform);
			return row;
		}).ToArray();
		view.HiButton = Button("Hi", root);
		view.LoButton = Button("Lo", root);
		view.HiSprite = view.HiButton.GetComponent<tk2dSprite>();
		view.LoSprite = view.LoButton.GetComponent<tk2dSprite>();
		view.RewardSprite = Sprite("Result", root);
		view.RewardFrame = Tests.TestData.Child("RewardFrame", root);
		GameObject card = Host.CreatePrefab("Card");
		PlayingCard cardPrefab = card.AddComponent<PlayingCard>();
		cardPrefab.Suits = new[] { Sprite("Suit", card.transform) };
		cardPrefab.ValueText = Text("Value", card.transform);
		cardPrefab.FrontBG = Sprite("Front", card.transform);
		cardPrefab.BackBG = Sprite("Back", card.transform);
		view.CardPrefab = cardPrefab;
		return view;
	}

	[Fact]
	public void HiLoRoundCreditsTheStepReached()
	{
		HiLoBonusView view = HiLoView();
		BonusStateMachine machine = Begin(view, new StartHiLoState());

		string[] low = { "2", "3", "4", "5", "6", "7" };
		PlayUntilComplete(() =>
		{
			if (!view.HiButton.enabled && !view.LoButton.enabled)
				return;
			// the card on the table is the only one left once the buttons are live: call the likelier side
			PlayingCard current = Object.FindObjectsOfType<PlayingCard>().Single();
			if (low.Contains(current.ValueText.text))
				view.HiButton.SimulateClick();
			else
				view.LoButton.SimulateClick();
		});
		// the reward of the step the player reached in the workbook's table, scaled by the bet
		Assert.Contains(machine.TotalWinnings, new double[] { 0, 1, 2, 4, 8, 15, 30 }.Select(r => r * Bet));
		AssertCredited(machine);
	}

	[Fact]
	public void HiLoLastGuessLowOnAnAceLosesTheRound()
	{
		HiLoBonusView view = HiLoView();
		BonusStateMachine machine = Begin(view, new StartHiLoState());
		Assert.True(Host.RunUntil(() => view.HiButton.enabled || view.LoButton.enabled, 2000));
		// the ace on the table, on the round's only guess
		machine.TransitionTo(new ChoicesHiLoState(Bet, 14, 0, 1));

		view.LoButton.SimulateClick();
		PlayUntilComplete(() => { });

		Assert.Equal(0, machine.TotalWinnings);
		AssertCredited(machine);
	}

	[Fact]
	public void PachinkoRoundCreditsEveryBucketHit()
	{
		PachinkoBonusView view = View<PachinkoBonusView>("PachinkoBonus");
		Transform root = view.transform;
		GameObject ball = Host.CreatePrefab("Ball");
		ball.AddComponent<tk2dSprite>();
		GameObject flyup = Host.CreatePrefab("Flyup");
		Text("Text", flyup.transform);
		ball.AddComponent<PachinkoBall>().FlyupTextPrefab = flyup.AddComponent<FlyupText>();
		view.BallPrefab = ball.GetComponent<PachinkoBall>();
		GameObject doober = Host.CreatePrefab("Doober");
		doober.AddComponent<Doober>();
		view.Buckets = new[] { "Bottom1", "Bottom2", "BigWin" }.Select(name =>
		{
			PachinkoBucket bucket = Tests.TestData.Child(name, root).AddComponent<PachinkoBucket>();
			bucket.RewardText = Text("Reward", bucket.transform);
			bucket.RewardImage = Sprite("Image", bucket.transform);
			bucket.ExpEmitter = Tests.TestData.Child("Exp", bucket.transform).AddComponent<DooberEmitter>();
			bucket.CreditsEmitter = Tests.TestData.Child("Credits", bucket.transform).AddComponent<DooberEmitter>();
			bucket.ExpEmitter.DooberPrefab = bucket.CreditsEmitter.DooberPrefab = doober.GetComponent<Doober>();
			PachinkoBucketArea area = Tests.TestData.Child("Area", bucket.transform).AddComponent<PachinkoBucketArea>();
			area.BucketName = name;
			area.Bucket = bucket;
			return bucket;
		}).ToList();
		view.BallText = Text("Balls", root);
		view.ExpText = Text("Exp", root);
		view.CreditsText = Text("Credits", root);
		view.TutorialPane = Tests.TestData.Child("Tutorial", root);
		Sprite("Peg", root).gameObject.AddComponent<PachinkoPeg>();

		BonusStateMachine machine = Begin(view, new PachinkoBonusState());

		// the physics is not run: each dropped ball is sent to a bottom bucket the way its trigger would
		PachinkoBucketArea[] bottom = view.Buckets.Take(2).Select(b => b.GetComponentInChildren<PachinkoBucketArea>()).ToArray();
		view.DropBall(Vector3.zero);
		int hits = 0;
		PlayUntilComplete(() =>
		{
			view.DropBall(Vector3.zero);
			foreach (PachinkoBall dropped in Object.FindObjectsOfType<PachinkoBall>())
				view.BucketHit(dropped, bottom[hits++ % bottom.Length]);
		});
		Assert.Equal(5, hits);
		Assert.True(machine.TotalWinnings > 0);
		AssertCredited(machine);
	}

	[Fact]
	public void PyramidRoundCreditsThePicks()
	{
		PyramidProgressiveBonusView view = View<PyramidProgressiveBonusView>("PyramidBonus");
		Transform root = view.transform;
		user.SetFlag("firstJackpotPlayed");
		user.SetFlag("firstJackpotClaimed");
		user.InitJackpotCounters();
		// as many amulets in each row as the workbook's row has results
		int[] rowSizes = { 6, 5, 4, 3, 3, 2 };
		tk2dUIItem[][] rows = Enumerable.Range(0, 6).Select(r => Enumerable.Range(0, rowSizes[r]).Select(i =>
		{
			tk2dUIItem item = Button("Amulet" + r + i, root);
			item.transform.localPosition = new Vector3(i * 100, r * 100, 0);
			return item;
		}).ToArray()).ToArray();
		view.Row0 = rows[0]; view.Row1 = rows[1]; view.Row2 = rows[2];
		view.Row3 = rows[3]; view.Row4 = rows[4]; view.Row5 = rows[5];
		view.WinningText = Text("Winnings", root);
		view.PromptText = Text("Prompt", root);
		GameObject result = ResultPrefab();
		ProgressiveResultItem anims = result.AddComponent<ProgressiveResultItem>();
		anims.CoinExplosionAnim = Tests.TestData.Child("Coins", result.transform);
		anims.ProgressTapAnim = Tests.TestData.Child("Tap", result.transform);
		anims.MiniJackpotAnim = Tests.TestData.Child("Mini", result.transform);
		anims.MajorJackpotAnim = Tests.TestData.Child("Major", result.transform);
		anims.GrandJackpotAnim = Tests.TestData.Child("Grand", result.transform);
		view.ResultPrefab = result;
		view.ProgressRowAnimations = Enumerable.Range(0, 6).Select(i => Tests.TestData.Child("Progress" + i, root)).ToArray();

		BonusStateMachine machine = Begin(view, new PyramidProgressiveGameState());

		PlayUntilComplete(() =>
		{
			// only the row being played takes a pick
			foreach (tk2dUIItem[] row in rows)
				ClickFirstShown(row);
		});
		Assert.True(machine.TotalWinnings > 0);
		// a jackpot won is valued again, a moment later, when it is credited
		Assert.Equal(StartCredits + machine.TotalWinnings, user.Credits, 1.0);
	}

	[Fact]
	public void DealNoDealRoundCreditsTheDealTaken()
	{
		DealNoDealBonusView view = View<DealNoDealBonusView>("DealNoDealBonus");
		Transform root = view.transform;
		view.IntroPanel = Tests.TestData.Child("Intro", root);
		view.OfferPanel = Tests.TestData.Child("Offer", root);
		view.BeginButton = Button("Begin", view.IntroPanel.transform);
		view.DealButton = Button("Deal", view.OfferPanel.transform);
		view.NoDealButton = Button("NoDeal", view.OfferPanel.transform);
		view.RangeText = Text("Range", view.IntroPanel.transform);
		view.OfferText = Text("Offer", view.OfferPanel.transform);
		view.TriesText = Text("Tries", root);
		view.WinningText = Text("Winnings", root);

		BonusStateMachine machine = Begin(view, new StartDealNoDealState());
		Assert.True(view.IntroPanel.activeSelf);

		view.BeginButton.SimulateClick();
		// pass every offer but the last, which can only be taken
		while (view.NoDealButton.gameObject.activeSelf)
			view.NoDealButton.SimulateClick();
		Assert.Equal("Last offer", view.TriesText.text);
		double offer = ((ChoicesDealNoDealState)machine.CurrentState).Amount;
		view.DealButton.SimulateClick();

		PlayUntilComplete(() => { });
		Assert.True(offer > 0);
		Assert.Equal(offer, machine.TotalWinnings);
		AssertCredited(machine);
	}

	[Fact]
	public void DoubleOrNothingRoundCreditsTheGainOrLoss()
	{
		const double spinWin = 1000;
		DoubleOrNothingView view = new GameObject("Double").AddComponent<DoubleOrNothingView>();
		Transform root = view.transform;
		view.TakeButton = Button("Take", root);
		view.RedButton = Button("Red", root);
		view.BlackButton = Button("Black", root);
		view.HeartButton = Button("Heart", root);
		view.ClubButton = Button("Club", root);
		view.SpadeButton = Button("Spade", root);
		view.DiamondButton = Button("Diamond", root);
		view.CardSprite = Sprite("Card", root);
		view.CardBackSprite = "card_back";
		view.WinningsText = Text("Winnings", root);
		view.DoubleText = Text("Double", root);
		view.QuadText = Text("Quad", root);
		view.ResultText = Text("Result", root);
		view.Reset();
		view.UpdatePrompts(spinWin);

		BonusStateMachine machine = Begin(view, new DoubleOrNothingChoiceState(spinWin, spinWin, 0));

		// red once: a win doubles the stake and is then taken, a loss ends the round
		view.RedButton.SimulateClick();
		PlayUntilComplete(() => view.TakeButton.SimulateClick());
		Assert.Contains(machine.TotalWinnings, new[] { spinWin, -spinWin });
		Assert.StartsWith("card_", view.CardSprite.CurrentSprite.name);
		AssertCredited(machine);
	}
}

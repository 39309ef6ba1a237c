/*
 * Drives the slot game's screen flow and several bonus mini-games as state objects, and also
 * defines the event-argument, transition-dialog and animation descriptor types they use.
 * PlayingGameState listens to the slot view for free-spin, bonus-round and double events. On one
 * of them it drops all three view handlers, starts a Game.Transition, and on TransitionComplete
 * hands control to FreeSpinGameState, BonusGameState or DoubleGameState. Each of those drives its
 * inner bonus or slot machine, then transitions back to MainSlot, adds a BonusWinning to the last
 * spin so the balance carries through, and returns to PlayingGameState. States subscribe to view
 * and game events on entry and must unsubscribe in a handler or in ExitState.
 */
using UnityEngine;
using Engine;
using System.Collections.Generic;
using System;

#region StateMachines
/// <summary>
/// Reveals the next HiLo value after the player's choice, then either chains another choice step or
/// ends the game and pays out.
/// </summary>
public class ResultHiLoState : BonusState
{
	int CurValue;
	HiLoChoice Choice;
	bool Success;
	/// <summary>
	/// Steps already won before this reveal; the reveal being resolved is step StepCount + 1.
	/// </summary>
	int StepCount;
	int TotalSteps;
	double Bet;

	public ResultHiLoState(double bet, int value, HiLoChoice choice, int steps, int totalSteps)
	{
		CurValue = value;
		Choice = choice;
		StepCount = steps;
		TotalSteps = totalSteps;
		Bet = bet;
	}

	public override void EnterState()
	{
		// The filter depends on how close this reveal is to the end of the run. With TotalSteps 5,
		// StepCount 4 passes Fail, StepCount 3 passes LogicalOnlyCentered, and StepCount 0 to 2
		// pass Random. CurValue is overwritten through the out parameter, so later steps start
		// from the revealed value.
		if (StepCount + 1 == TotalSteps)
		{
			Success = (this.Machine as HiLoBonusMachine).GetNextValue(CurValue, Choice, HiLoNextFilter.Fail, out CurValue);
		}
		else if (StepCount + 1 == TotalSteps - 1)
		{
			Success = (this.Machine as HiLoBonusMachine).GetNextValue(CurValue, Choice, HiLoNextFilter.LogicalOnlyCentered, out CurValue);
		}
		else
		{
			Success = (this.Machine as HiLoBonusMachine).GetNextValue(CurValue, Choice, HiLoNextFilter.Random, out CurValue);
		}
		
		(View as HiLoBonusView).DisplayValue(CurValue, false, Success);
		(View as HiLoBonusView).OnDisplayCompleted += ResultHiLoState_OnDisplayCompleted;
		
		base.EnterState();
	}

	/// <summary>
	/// Runs once the view finishes showing the value; the subscription stays live until ExitState
	/// removes it.
	/// </summary>
	void ResultHiLoState_OnDisplayCompleted()
	{
		if (Success)
		{
			(View as HiLoBonusView).UpdateRewards(StepCount + 1);
			// A win advances the step count and carries the revealed value into the next choice.
			StateMachine.TransitionTo(new ChoicesHiLoState(Bet, CurValue, StepCount + 1, TotalSteps));
		}
		else
		{
			// A loss pays the reward for StepCount, the steps won before this failed reveal, not
			// StepCount + 1.
			double reward = (Machine as HiLoBonusMachine).GetReward(StepCount, Bet);
			User.UpdateResource(new Resource { Name = "Credits", Count = reward });
			UserManager.Instance.SetQuestResource((this.Machine as HiLoBonusMachine).Config.Name + "_Hilo_Consecutive_Wins", 1, true);
			
			(StateMachine as BonusStateMachine).TotalWinnings = reward;	
			(View as HiLoBonusView).GameOver(reward);
		}
	}


	public override void ExitState()
	{
		(View as HiLoBonusView).OnDisplayCompleted -= ResultHiLoState_OnDisplayCompleted;
		base.ExitState();
	}
}

/// <summary>
/// Waits for the player's Double or Nothing action and passes it, with the running amounts, to a
/// result state.
/// </summary>
public class DoubleOrNothingChoiceState : BonusState
{
	/// <summary>
	/// Running stake after the rounds so far; startingWinnings is the amount brought in from the
	/// slot spin, and betNumber is the zero-based round index.
	/// </summary>
	double currentWinnings;
	double startingWinnings;
	int betNumber;

	public DoubleOrNothingChoiceState(double winnings, double start, int number)
	{
		betNumber = number;
		currentWinnings = winnings;
		startingWinnings = start;
	}

	public override void EnterState()
	{
		base.EnterState();

		(View as DoubleOrNothingView).OnAction += DoubleOrNothingChoiceState_OnAction;

		// The entry event is logged only on the first round, with the starting amount reduced to a
		// bucket.
		if (betNumber == 0)
		{
			StatsManager.Instance.LogEvent("DoubleOrNothingEnter", new Dictionary<string, object>
			                               {
				{"startingBet", StatsManager.Instance.getCreditsBucketForBets(startingWinnings)}
			});
		}
	}

	void DoubleOrNothingChoiceState_OnAction(DoubleOrNothingAction obj)
	{
		StateMachine.TransitionTo(new DoubleOrNothingResultState(obj, currentWinnings, startingWinnings, betNumber));
	}

	public override void ExitState()
	{
		base.ExitState();
		(View as DoubleOrNothingView).OnAction -= DoubleOrNothingChoiceState_OnAction;
	}
}

/// <summary>
/// Resolves one Double or Nothing action: it cashes out, or it plays a colour (Double) or card
/// (Quad) guess and shows the outcome.
/// </summary>
public class DoubleOrNothingResultState : BonusState
{
	DoubleOrNothingAction userAction;
	double currentWinnings;
	double startingWinnings;
	int betNumber;

	public DoubleOrNothingResultState(DoubleOrNothingAction action, double winnings, double start, int number)
	{
		userAction = action;
		currentWinnings = winnings;
		startingWinnings = start;
		betNumber = number;
	}
	public override void EnterState()
	{
		base.EnterState();

		// Taking the winnings ends the game at once with no card shown, so OnDisplayCompleted is
		// never subscribed on this path.
		if (userAction.TakeWinnings)
		{
			End();
		}
		else
		{
			DoubleOrNothingCard resultCard;
			double result;

			(View as DoubleOrNothingView).OnDisplayCompleted += DoubleOrNothingResultState_OnDisplayCompleted;

			// A colour selection takes precedence over a card selection. If neither is set, no
			// machine call or display happens and the state waits without transitioning. The
			// betNumber == 0 flag tells the machine this is the first bet.
			if (userAction.DoubleSelection != DoubleOrNothingColor.None)
			{
				resultCard = (Machine as DoubleOrNothingMachine).Double(User.DoubleOrNothingData, userAction.DoubleSelection, currentWinnings, User.BetAmount, betNumber == 0, UserManager.Instance.GetExperiment("DON"), out result);
				// The out result replaces the stake; a result of 0 means the guess lost, which
				// DisplayValue is told through its second argument.
				currentWinnings = result;
				(View as DoubleOrNothingView).DisplayValue(resultCard, currentWinnings == 0);
				
			}
			else if (userAction.QuadSelection != DoubleOrNothingCard.None)
			{
				resultCard = (Machine as DoubleOrNothingMachine).Quad(User.DoubleOrNothingData, userAction.QuadSelection, currentWinnings, User.BetAmount, betNumber == 0, UserManager.Instance.GetExperiment("DON"), out result);
				currentWinnings = result;
				(View as DoubleOrNothingView).DisplayValue(resultCard, currentWinnings == 0);
			}
		}
	}

	/// <summary>
	/// Settles the game by crediting only the net change. For example, starting at 100 and ending
	/// at 400 credits +300, while a loss (current 0) debits 100.
	/// </summary>
	void End()
	{
		double winnings = currentWinnings - startingWinnings;

		User.UpdateResource(new Resource
		                    {
			Name = "Credits",
			Count = winnings
		});

		// Heartbeat stats record inflow and outflow as positive amounts, so a loss is negated
		// first.
		if(winnings > 0){
			StatsManager.Instance.AppendHeartbeatStatsData ("Inflow", "DoubleOrNothing", winnings);
		} else if (winnings < 0) {
			StatsManager.Instance.AppendHeartbeatStatsData ("Outflow","DoubleOrNothing", -winnings);
			// Both bounds are exclusive. A net loss of 50000 triggers the small hook and 150000
			// the big one, while exactly 10000 or exactly 100000 triggers neither.
			if(-winnings >10000 && -winnings < 100000){
				AdManager.Instance.TriggerAdHook("sale_after_megabet_loss_small");
			} else if (-winnings >100000){
				AdManager.Instance.TriggerAdHook("sale_after_megabet_loss_big");
			}
		}

		(StateMachine as BonusStateMachine).TotalWinnings = winnings;

		StatsManager.Instance.LogEvent("DoubleOrNothingExit", new Dictionary<string, object> {
			{"loss", (currentWinnings == 0).ToString()},
			{"bets", betNumber.ToString()}
		});

		(View as DoubleOrNothingView).GameOver(currentWinnings == 0);
	}

	/// <summary>
	/// Runs after the outcome card has been shown; prompts are refreshed with the new stake before
	/// deciding what comes next.
	/// </summary>
	void DoubleOrNothingResultState_OnDisplayCompleted()
	{
		(View as DoubleOrNothingView).UpdatePrompts(currentWinnings);

		// Play stops after a loss or after round index 4, so at most five guesses are played
		// (rounds 0 to 4). Otherwise a new choice state starts with the next round index.
		if (currentWinnings == 0 || betNumber == 4)
		{
			End();
		}
		else
		{
			StateMachine.TransitionTo(new DoubleOrNothingChoiceState(currentWinnings, startingWinnings, betNumber + 1));
		}
	}

	public override void ExitState()
	{
		base.ExitState();
		(View as DoubleOrNothingView).OnDisplayCompleted -= DoubleOrNothingResultState_OnDisplayCompleted;
	}
}

/// <summary>
/// Runs the Pachinko bonus, passing each reward the view reports straight to the user.
/// </summary>
public class PachinkoBonusState : BonusState
{
	public PachinkoBonusState()
	{
	}

	public override void EnterState()
	{
		// The Bonus and EndBonus resources are zeroed on entry, and the winnings total is reset
		// before the view starts.
		User.GetResource ("Bonus").Count = 0;
		User.GetResource ("EndBonus").Count = 0;

		PachinkoBonusMachine machine = Machine as PachinkoBonusMachine;
		(StateMachine as BonusStateMachine).TotalWinnings = 0;

		(View as PachinkoBonusView).OnReward += PachinkoBonusState_OnReward;
		(View as PachinkoBonusView).Init(GetAnteOrBet(machine.Config), machine.GetBallCount());

		base.EnterState();
	}

	/// <summary>
	/// Every reward is applied to the user, but only Credits rewards count toward TotalWinnings,
	/// which is what the outer bonus state pays back to the slot spin.
	/// </summary>
	void PachinkoBonusState_OnReward (PachinkoReward reward)
	{
		User.UpdateResource(reward.Reward);
		if (reward.Reward.Name == "Credits")
		{
			(StateMachine as BonusStateMachine).TotalWinnings += reward.Reward.Count;
		}
	}

	public override void ExitState()
	{
		(View as PachinkoBonusView).OnReward -= PachinkoBonusState_OnReward;
		base.ExitState();
	}
}

/// <summary>
/// Top-level machine holding the game and lobby logic shared by every GameState.
/// </summary>
public class GameStateMachine : BaseStateMachine
{
	/// <summary>
	/// Instance lazily builds an object with the private constructor, so its Game stays null until
	/// assigned. An object made with the public constructor is a separate object and is not stored
	/// here.
	/// </summary>
	static GameStateMachine instance;

	GameStateMachine() { }

	public GameStateMachine(GameLogic game)
	{
		Game = game;
	}

	public static GameStateMachine Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameStateMachine();
			}

			return instance;
		}
	}

	public GameLogic Game { get; set; }
	public ScreenStateMachine CurrentStateMachine
	{
		get
		{
			// Forwards to the game, so it reflects whichever screen machine (slot or bonus) is
			// currently active.
			return Game.CurrentScreenStateMachine;
		}
	}
	public LobbyLogic Lobby {get; set;}
}

/// <summary>
/// Base for top-level states, giving typed access to the owning GameStateMachine and its game and
/// lobby.
/// </summary>
public class GameState : BaseState
{
	public GameState() { }

	public GameStateMachine GameStateMachine { get { return StateMachine as GameStateMachine; } }
	public GameLogic Game
	{
		get
		{
			return (StateMachine as GameStateMachine).Game;
		}
	}
	/// <summary>
	/// CurrentSlot and CurrentBonus use "as" casts, so each is null whenever the active screen
	/// machine is of the other kind.
	/// </summary>
	public SlotsStateMachine CurrentSlot { get { return (Game.CurrentScreenStateMachine as SlotsStateMachine); } }
	public BonusStateMachine CurrentBonus { get { return (Game.CurrentScreenStateMachine as BonusStateMachine); } }

	public LobbyLogic Lobby
	{
		get
		{
			return (StateMachine as GameStateMachine).Lobby;
		}
	}
	/// <summary>
	/// Called when a screen transition finishes; the base does nothing and LobbyGameState overrides
	/// it.
	/// </summary>
	public virtual void TransitionComplete()
	{

	}
}

public class InitLoadingGameState : GameState
{
	public InitLoadingGameState()
	{

	}
}

public class LobbyGameState : GameState
{
	public LobbyGameState()
	{

	}

	/// <summary>
	/// The reload handler is attached only when a lobby exists, and ExitState applies the same
	/// check before detaching it.
	/// </summary>
	public override void EnterState()
	{
		base.EnterState();

		if (Lobby != null)
		{
			Lobby.ReloadLobby += Lobby_ReloadLobby;
		}
	}

	void Lobby_ReloadLobby()
	{
		// A lobby reload restarts the loading state.
		StateMachine.TransitionTo(new InitLoadingGameState());
	}

	public override void TransitionComplete()
	{
		StateMachine.TransitionTo(new PlayingGameState());
	}

	public override void ExitState()
	{
		if (Lobby != null)
		{
			Lobby.ReloadLobby -= Lobby_ReloadLobby;
		}

		base.ExitState();
	}
}

/// <summary>
/// Normal slot play; it waits for a view event that leaves the main slot or for navigation requests
/// from the game.
/// </summary>
public class PlayingGameState : GameState
{
	/// <summary>
	/// Captured when a double starts, because DoubleGameState is created only after the transition
	/// completes.
	/// </summary>
	double winningsForDouble;
	string parentForDouble;

	public PlayingGameState()
	{

	}

	public override void EnterState()
	{
		base.EnterState();

		Debug.Log(CurrentSlot);
		Debug.Log(CurrentSlot.View);

		CurrentSlot.View.OnFreeSpin += CurrentSlot_OnFreeSpin;
		CurrentSlot.View.OnBonusRound += View_OnBonusRound;
		CurrentSlot.View.OnDouble += View_OnDouble;

		Game.OnGotoLobby += Game_OnGotoLobby;
		Game.OnDirectSlotJump += Game_OnDirectSlotJump;

		Game.UI.UIAdjustmentsAllowed = true;
	}

	/// <summary>
	/// All three view handlers are removed first, so no other view event starts a second transition
	/// while this one runs.
	/// </summary>
	void View_OnDouble (object sender, EventArgs e)
	{
		CurrentSlot.View.OnFreeSpin -= CurrentSlot_OnFreeSpin;
		CurrentSlot.View.OnBonusRound -= View_OnBonusRound;
		CurrentSlot.View.OnDouble -= View_OnDouble;

		// The stake for Double or Nothing is the Credits total of the last spin's winnings.
		winningsForDouble = CurrentSlot.LastSpin.AllWinnings().SumResource("Credits");
		parentForDouble = CurrentSlot.SlotMachine.Config.Name;

		(Game.DoubleOrNothing as DoubleOrNothingView).UpdatePrompts(winningsForDouble);

		Game.Transition(TransitionTarget.Double, TransitionType.FadeBlack, null);
		// The midway and complete handlers are attached after Transition is called, and each
		// detaches itself when it fires.
		Game.TransitionMidway += Game_TransitionMidway;
		Game.TransitionComplete += Double_TransitionComplete;
	}

	void View_OnBonusRound(object sender, EventArgs e)
	{
		Debug.Log("Entering Bonus Round");
		
		CurrentSlot.View.OnFreeSpin -= CurrentSlot_OnFreeSpin;
		CurrentSlot.View.OnBonusRound -= View_OnBonusRound;
		CurrentSlot.View.OnDouble -= View_OnDouble;
		
		// A progressive machine with a qualifying bet goes to the progressive target; every other
		// bonus goes to the regular bonus target.
		if (GameLogic.IsMachineProgressive(CurrentSlot.SlotMachine.Config.Name) && Game.IsQualifyingBet)
		{
			Game.Transition(TransitionTarget.Progressive, TransitionType.FadeBlack, new TouchToBeginTransitionDialog());
		}
		else
		{
			Game.Transition(TransitionTarget.Bonus, TransitionType.FadeBlack, new TouchToBeginTransitionDialog());
		}
		
		Game.TransitionMidway += Game_TransitionMidway;
		Game.TransitionComplete += Bonus_TransitionComplete;

		StatsManager.Instance.FTUEBonus();
	}

	/// <summary>
	/// OnGotoLobby is dropped here, while OnDirectSlotJump stays attached until ExitState detaches
	/// it.
	/// </summary>
	void Double_TransitionComplete(object sender, EventArgs e)
	{
		Debug.Log("TRANSITION COMPLETE TO DOUBLE");

		Game.OnGotoLobby -= Game_OnGotoLobby;

		Game.TransitionComplete -= Double_TransitionComplete;

		StateMachine.TransitionTo(new DoubleGameState(parentForDouble, winningsForDouble));
	}

	/// <summary>
	/// Shared by the bonus and double paths; the UI is deactivated at the midpoint of the
	/// transition.
	/// </summary>
	void Game_TransitionMidway(object sender, EventArgs e)
	{
		Game.TransitionMidway -= Game_TransitionMidway;
		Game.DeactivateUI();
	}

	void Bonus_TransitionComplete(object sender, EventArgs e)
	{
		Debug.Log("TRANSITION COMPLETE TO BONUS");
		
		Game.OnGotoLobby -= Game_OnGotoLobby;
		
		Game.TransitionComplete -= Bonus_TransitionComplete;
		
		StateMachine.TransitionTo(new BonusGameState());
	}

	/// <summary>
	/// Buffs for the current machine are cleared only when the user, buff manager, slot and slot
	/// machine all exist. The lobby is then loaded and the machine returns to the loading state.
	/// </summary>
	void Game_OnGotoLobby(object sender, EventArgs e)
	{
        User user = UserManager.Instance.User;
        if (user != null && user.BuffManager != null && CurrentSlot != null && CurrentSlot.SlotMachine != null)
        {
            user.BuffManager.ClearBuffs(CurrentSlot.SlotMachine.Config.Name, CurrentSlot.SlotMachine.Config.BetResource);
        }

        Debug.Log("Going");

        if (Game != null)
        {
            Game.LoadLobby();
        }
        else
        {
            Debug.LogError("OnGotoLobbyError - Game is null, this shouldn't happen.");
        }

        Debug.Log("Gone");

        StateMachine.TransitionTo(new InitLoadingGameState());

        Debug.Log("Done Transitioning");
	}

	/// <summary>
	/// Picks the free-spin transition style. A non-empty trade source wins first, then the config's
	/// FreespinTransition value: SelectMultiplier builds a multiplier buff and shows the picked and
	/// unpicked values, Quick uses a fast flash with no dialog, and anything else shows
	/// touch-to-begin.
	/// </summary>
	void CurrentSlot_OnFreeSpin(object sender, FreeSpinEventArgs e)
	{
		Debug.Log("FREE SPIN TIME");

		CurrentSlot.View.OnFreeSpin -= CurrentSlot_OnFreeSpin;
		CurrentSlot.View.OnBonusRound -= View_OnBonusRound;
		CurrentSlot.View.OnDouble -= View_OnDouble;

		if (!string.IsNullOrEmpty(e.TradeSource))
		{
			Game.Transition(TransitionTarget.FreeSpinSlot, TransitionType.FlashWhiteFast, new TradeDialog { TradeSource = e.TradeSource });
		}
		else if (CurrentSlot.SlotMachine.Config.FreespinTransition == "SelectMultiplier")
		{
			string pickedValue;
			List<string> unpickedValue;

			UserManager.Instance.User.BuffManager.BuildBuffForMultiplierFreespins(CurrentSlot.SlotMachine.Config.Name, out pickedValue, out unpickedValue);

		    Game.Transition(TransitionTarget.FreeSpinSlot, TransitionType.FlashWhite, new PickRewardTransitionDialog
		                    {
	                    PickedValue = pickedValue,
                        UnpickedValue = unpickedValue
    		        	});
		} 
		else if (CurrentSlot.SlotMachine.Config.FreespinTransition == "Quick")
		{
			Game.Transition(TransitionTarget.FreeSpinSlot, TransitionType.FlashWhiteFast, null);
		}
		else 
		{
			Game.Transition(TransitionTarget.FreeSpinSlot, TransitionType.FlashWhite, new TouchToBeginTransitionDialog());
		}
		
		Game.TransitionComplete += FreeSpin_TransitionComplete;
		Game.TransitionMidway += Game_TransitionMidway2;
		StatsManager.Instance.FTUEFreeSpin();
	}
	/// <summary>
	/// At the transition's midpoint the remaining free-spin count is shown, with the FreeSpin
	/// resource converted to an int.
	/// </summary>
	void Game_TransitionMidway2(object sender, EventArgs e)
	{
		Game.TransitionMidway -= Game_TransitionMidway2;
		Game.UI.ShowFreeSpinCount(Convert.ToInt32(UserManager.Instance.User.GetResource("FreeSpin").Count));
	}

	void FreeSpin_TransitionComplete(object sender, EventArgs e)
	{
		Game.OnGotoLobby -= Game_OnGotoLobby;

		Game.TransitionComplete -= FreeSpin_TransitionComplete;

		StateMachine.TransitionTo(new FreeSpinGameState());
	}

	/// <summary>
	/// A direct slot jump clears the current machine's buffs and goes through LobbyGameState, whose
	/// TransitionComplete later returns to PlayingGameState.
	/// </summary>
	void Game_OnDirectSlotJump(object sender, EventArgs e)
	{
		Game.OnGotoLobby -= Game_OnGotoLobby;
		Game.OnDirectSlotJump -= Game_OnDirectSlotJump;

		UserManager.Instance.User.BuffManager.ClearBuffs(CurrentSlot.SlotMachine.Config.Name, CurrentSlot.SlotMachine.Config.BetResource);

		StateMachine.TransitionTo(new LobbyGameState());
	}

	/// <summary>
	/// UI adjustments are allowed only while this state is active.
	/// </summary>
	public override void ExitState()
	{
		Game.OnDirectSlotJump -= Game_OnDirectSlotJump;
		Game.UI.UIAdjustmentsAllowed = false;
		base.ExitState();
	}
}

/// <summary>
/// Runs free spins on the current slot, which must be an AutoSpinSlotsStateMachine, until the view
/// reports that no further spin can be afforded.
/// </summary>
public class FreeSpinGameState : GameState
{
	double TotalWinnings = 0;

	public FreeSpinGameState()
	{

	}

	public override void EnterState()
	{
		base.EnterState();

		// The win display and the accumulated free-spin total are reset before the first free spin
		// starts.
		Game.UI.UpdateWin(0, false, false);

		(CurrentSlot as AutoSpinSlotsStateMachine).TotalWinnings = 0;
		(CurrentSlot as AutoSpinSlotsStateMachine).View.OnCannotAffordSpin += FreeSpinGameState_OnCannotAffordSpin;
		(CurrentSlot as AutoSpinSlotsStateMachine).TransitionTo(new SpinningGameState());
	}

	/// <summary>
	/// Running out of affordable spins ends the free-spin round. The total is captured, sticky
	/// symbols are wiped, buffs are cleared and the transition back to the main slot begins.
	/// </summary>
	void FreeSpinGameState_OnCannotAffordSpin(object sender, EventArgs e)
	{
		TotalWinnings = (CurrentSlot as AutoSpinSlotsStateMachine).TotalWinnings;
		(CurrentSlot as AutoSpinSlotsStateMachine).View.WipeStickySymbols();

		UserManager.Instance.User.BuffManager.ClearBuffs(CurrentSlot.SlotMachine.Config.Name, CurrentSlot.SlotMachine.Config.BetResource);

		(CurrentSlot as AutoSpinSlotsStateMachine).View.OnCannotAffordSpin -= FreeSpinGameState_OnCannotAffordSpin;
		Game.TransitionMidway += Game_TransitionMidway;
		if (CurrentSlot.SlotMachine.Config.FreespinTransition == "Quick")
		{
			Game.Transition(TransitionTarget.MainSlot, TransitionType.FlashWhiteFast, null);
		} else {
			Game.Transition(TransitionTarget.MainSlot, TransitionType.FlashWhite, null);
		}
		Game.TransitionComplete += Game_TransitionComplete;
		AdManager.Instance.TriggerAdHook("during_bonus_end_transition");
		AdManager.Instance.WaitingForPostBonusAd = true;

	}

	void Game_TransitionMidway(object sender, EventArgs e)
	{
		Game.UI.HideFreeSpinCount(false);
		Game.TransitionMidway -= Game_TransitionMidway;
	}

	/// <summary>
	/// The free-spin total is added to the last spin's winnings, play resumes, and the view's wait
	/// is released. The free-spin count display is hidden only if autospin is on.
	/// </summary>
	void Game_TransitionComplete(object sender, EventArgs e)
	{
		Game.TransitionComplete -= Game_TransitionComplete;

		CurrentSlot.LastSpin.Result.Winnings.Add(new BonusWinning(TotalWinnings));
		StateMachine.TransitionTo(new PlayingGameState());
		CurrentSlot.View.RaiseWaitComplete();
		if (Game.Autospinning)
		{
			Game.UI.HideFreeSpinCount(true);
		}
	}

	public override void ExitState()
	{
		base.ExitState();
	}
}

/// <summary>
/// Starts the bonus mini-game that matches the bonus machine's type and returns to the slot when
/// the bonus view completes.
/// </summary>
public class BonusGameState : GameState
{
	double TotalWinnings = 0;

	public BonusGameState()
	{

	}

	public override void EnterState()
	{
		base.EnterState();
		
		// Any state left over from an earlier bonus is exited and cleared, so the new run does not
		// start from it.
		if (CurrentBonus.CurrentState != null)
		{
			CurrentBonus.CurrentState.ExitState();
			CurrentBonus.CurrentState = null;
		}
		CurrentBonus.View.OnComplete += View_OnComplete;
		
		// Only the listed machine types start a state; any other type leaves the bonus machine
		// idle.
		if (CurrentBonus.Machine is PickRandomBonusMachine)
		{
			CurrentBonus.TransitionTo(new PickRandomGameState());	
		}
		else if (CurrentBonus.Machine is DealNoDealBonusMachine)
		{
			CurrentBonus.TransitionTo(new StartDealNoDealState());	
		}
		else if (CurrentBonus.Machine is FindPairBonusMachine)
		{
			CurrentBonus.TransitionTo(new FindPairGameState());	
		}
		else if (CurrentBonus.Machine is HiLoBonusMachine)
		{
			CurrentBonus.TransitionTo(new StartHiLoState());	
		}
		else if (CurrentBonus.Machine is WheelBonusMachine)
		{
			CurrentBonus.TransitionTo(new WheelGameState());	
		}	
		else if (CurrentBonus.Machine is PachinkoBonusMachine)
		{
			CurrentBonus.TransitionTo(new PachinkoBonusState());
		}
		else if (CurrentBonus.Machine is PyramidProgressiveMachine)
		{
			CurrentBonus.TransitionTo(new PyramidProgressiveGameState());
		}
		
	}

	/// <summary>
	/// The bonus's TotalWinnings is read once here. Here the complete handler is attached before
	/// Transition is called.
	/// </summary>
	void View_OnComplete()
	{
		CurrentBonus.View.OnComplete -= View_OnComplete;
		TotalWinnings = CurrentBonus.TotalWinnings;
		
		Game.TransitionComplete += Game_TransitionComplete;
		Game.Transition(TransitionTarget.MainSlot, TransitionType.FadeBlack, null);
		Game.TransitionMidway += Game_TransitionMidway;
		AdManager.Instance.TriggerAdHook("during_bonus_end_transition");
		AdManager.Instance.WaitingForPostBonusAd = true;

		// Counts one bonus per machine name in the heartbeat stats.
		StatsManager.Instance.AppendHeartbeatStatsData ("Bonus", Game.CurrentSlotMachine.Config.Name, 1);
	}

	void Game_TransitionMidway(object sender, EventArgs e)
	{
		Game.TransitionMidway -= Game_TransitionMidway;
		Game.ActivateUI();
	}
	
	void Game_TransitionComplete(object sender, EventArgs e)
	{
		Game.TransitionComplete -= Game_TransitionComplete;

		// Adds the bonus total as a winning on the last spin.
		CurrentSlot.LastSpin.Result.Winnings.Add(new BonusWinning(TotalWinnings));//So balance carries through

		StateMachine.TransitionTo(new PlayingGameState());
		CurrentSlot.View.RaiseWaitComplete();
	}	
	
	/// <summary>
	/// ActivateUI runs at the midpoint and again on exit, so the UI ends up active on either path
	/// out.
	/// </summary>
	public override void ExitState()
	{
		Game.ActivateUI();
		base.ExitState();
	}
}

/// <summary>
/// Runs Double or Nothing on the bonus screen with the winnings of the last slot spin, then returns
/// to the slot.
/// </summary>
public class DoubleGameState : GameState
{
	double TotalWinnings = 0;
	double startingWinnings = 0;
	string parentMachine;

	public DoubleGameState(string parentMachine, double winnings)
	{
		this.parentMachine = parentMachine;
		startingWinnings = winnings;
	}

	public override void EnterState()
	{
		base.EnterState();

		CurrentBonus.View.OnComplete += View_OnComplete;

		// Round 0 starts with the current and starting amounts equal, so the net result begins at
		// zero.
		CurrentBonus.TransitionTo(new DoubleOrNothingChoiceState(startingWinnings, startingWinnings, 0));
		Game.DeactivateUI();
	}

	void View_OnComplete()
	{
		CurrentBonus.View.OnComplete -= View_OnComplete;
		TotalWinnings = CurrentBonus.TotalWinnings;

		Game.TransitionComplete += Game_TransitionComplete;
		Game.Transition(TransitionTarget.MainSlot, TransitionType.FadeBlack, null);
		Game.TransitionMidway += Game_TransitionMidway;
	}
	
	void Game_TransitionMidway(object sender, EventArgs e)
	{
		Game.TransitionMidway -= Game_TransitionMidway;
		Game.ActivateUI();
	}
	
	void Game_TransitionComplete(object sender, EventArgs e)
	{
		Game.TransitionComplete -= Game_TransitionComplete;

		// The net Double or Nothing result is limited so the spin's total never goes below zero.
		// With a spin total of 200 and a net of -250, TotalWinnings becomes -200.
		double bet = CurrentSlot.LastSpin.AllWinnings().SumResource("Credits");

		if (bet + TotalWinnings < 0)
		{
			TotalWinnings = -bet;
		}

		User user = UserManager.Instance.User;

		// Tournament scoring records the result only when a tournament for the parent machine
		// exists, has started and has not expired.
		if (user.HasTournamentForMachine(parentMachine)
		    && user.HasTournamantStarted(parentMachine)
		    && !user.HasTournamantExpired(parentMachine))
		{
			user.RecordDoubleOrNothing(parentMachine, TotalWinnings);
		}

		CurrentSlot.LastSpin.Result.Winnings.Add(new BonusWinning(TotalWinnings));//So balance carries through
        // Win and credit displays are refreshed with the adjusted spin total and the user's
        // balance.
        Game.UI.UpdateWin(CurrentSlot.LastSpin.AllWinnings().SumResource("Credits"), false, false);
        Game.UI.UpdateCredits(UserManager.Instance.User.Credits, false);

		StateMachine.TransitionTo(new PlayingGameState());
		CurrentSlot.View.RaiseWaitComplete();
	}	
	
	public override void ExitState()
	{
		Game.ActivateUI();
		base.ExitState();
	}
}


/// <summary>
/// Scheduled callback record; Valid starts true.
/// </summary>
public class TimerEntry
{
	public TimerEntry()
	{
		Valid = true;
	}
	
	public Action Callback;
	public float Time;
	public bool Valid;
}
#endregion

#region Events
/// <summary>
/// Event data naming the touched reel.
/// </summary>
public class ReelTouchedEventArgs : EventArgs
{
	public ReelTouchedEventArgs()
	{
		
	}
	
	public int ReelIndex { get; set; }
}

/// <summary>
/// Event data carrying a new bet value.
/// </summary>
public class BetChangedEventArgs : EventArgs
{
	public BetChangedEventArgs()
	{
		
	}
	
	public float BetValue { get; set; }
}

/// <summary>
/// Event data naming the reel whose spin finished.
/// </summary>
public class SpinCompleteEventArgs : EventArgs
{
	public SpinCompleteEventArgs()
	{
		
	}
	
	public int ReelIndex { get; set; }
}

/// <summary>
/// Event data carrying a selected slot's name.
/// </summary>
public class SlotSelectEventArgs : EventArgs
{
	public SlotSelectEventArgs()
	{
	}
	
	public string Name { get; set; }
}

// All of the Dialogs contained in the Transitions of the slots
public class TransitionDialog
{
	/// <summary>
	/// Base dialog shown during a transition; RaiseComplete notifies subscribers and does nothing
	/// when there are none.
	/// </summary>
	public TransitionDialog() { }
	
	public event Action OnComplete;
	
	public void RaiseComplete()
	{
		if (OnComplete != null)
		{
			OnComplete();
		}
	}
}

public class TouchToBeginTransitionDialog : TransitionDialog
{
	public TouchToBeginTransitionDialog() { }
}

/// <summary>
/// Carries the picked value and the unpicked values built for multiplier free spins.
/// </summary>
public class PickRewardTransitionDialog : TransitionDialog
{
	public PickRewardTransitionDialog() { }
	
	public string PickedValue { get; set; }
	public List<string> UnpickedValue { get; set; }
}

/// <summary>
/// Extends TouchToBeginTransitionDialog, so any type check for that class also matches a trade
/// dialog.
/// </summary>
public class TradeDialog : TouchToBeginTransitionDialog
{
	public TradeDialog() { }
	
	public string TradeSource { get; set; }
}

#endregion

#region Animations (Logic)
/// <summary>
/// Timing and flags for one slot animation. The defaults are: loopable, not mandatory, zero
/// duration and UI lock, and no notification text.
/// </summary>
public class SlotAnimation
{
	public SlotAnimation()
	{
		RanOnce = false;
		Mandatory = false;
		CanLoop = true;
		Duration = 0;
		Notif = null;
		UILockTime = 0;
	}

	public bool RanOnce { get; set; }
	public bool CanLoop { get; set; }
	public bool Mandatory { get; set; }
	public float Duration { get; set; }
	public string Notif { get; set; }
	public float UILockTime { get; set; }
}

public class WinningLineAnimation : SlotAnimation
{
	/// <summary>
	/// Reward is the payout scaled by bet, user and line multiplier. Notif reads like "3 x Cherry
	/// pays 150!" from the payout count, symbol name and reward.
	/// </summary>
	public WinningLineAnimation(WinningLine line, double betAmount, User user)
	{
		Line = line;
		this.Reward = line.Payout.GetScaledPayout(betAmount, user, line.Multiplier).Count;
		this.Notif = line.Payout.Count + " x " 
						+ line.Payout.Symbol.Name
						+ " pays " + Reward + "!";
		this.Duration = 1.5f;
	}
	
	public WinningLine Line { get; set; }
	public double Reward { get; set; }
}

public class AllWinningLinesAnimations : SlotAnimation
{
	/// <summary>
	/// Summary of all wins, non-looping with a 2 second default. Big wins set both Duration and
	/// UILockTime: 4 for FiveOfAKind or BigWin, 6 for MegaWin and 7.68 for EpicWin. Any other type
	/// keeps 2 seconds with no UI lock.
	/// </summary>
	public AllWinningLinesAnimations(List<WinningLine> lines, List<WinningScatter> scatters, double totalWinnings, bool deltas, BigWinType bigWin, string winSound)
	{
		Reward = totalWinnings;
		WinSound = winSound;
		Lines = lines;
		Scatters = scatters;
		Duration = 2f;
		Deltas = deltas;
		CanLoop = false;
		BigWin = bigWin;
		float vFadeTimer;

		if (BigWin == BigWinType.FiveOfAKind || bigWin == BigWinType.BigWin)
		{
			vFadeTimer = 4f;
			Duration = vFadeTimer;
	        UILockTime = vFadeTimer;
		}
		else if (BigWin == BigWinType.MegaWin)
		{
			vFadeTimer = 6f;
			Duration = vFadeTimer;
	        UILockTime = vFadeTimer;
		}
		else if (BigWin == BigWinType.EpicWin)
		{
			vFadeTimer = 7.68f;
			Duration = vFadeTimer;
	        UILockTime = vFadeTimer;
		}
	}
	
	public List<WinningLine> Lines { get; set; }
	public List<WinningScatter> Scatters { get; set; }
	public double Reward { get; set; }
	public bool Deltas { get; set; }
	public BigWinType BigWin { get; set; }
	public string WinSound { get; set; }
}

public class WinningScatterAnimation : SlotAnimation
{
	/// <summary>
	/// Like a line win, but scaled with a fixed multiplier of 1.
	/// </summary>
	public WinningScatterAnimation(WinningScatter scatter, double betAmount, User user)
	{
		Scatter = scatter;
		Reward = scatter.Payout.GetScaledPayout(betAmount, user, 1).Count;
		this.Notif = scatter.Payout.Count + " x " 
			+ scatter.Payout.Symbol.Name
			+ " pays " + Reward + "!";
		this.Duration = 1.5f;
	}
	
	public WinningScatter Scatter { get; set; }
	public double Reward { get; set; }
}

public class BonusSymbolTriggeredAnimation : SlotAnimation
{
	/// <summary>
	/// Plays for a fixed 3 seconds.
	/// </summary>
	public BonusSymbolTriggeredAnimation(Symbol symbol)
	{
		Symbol = symbol;
		Duration = 3;
	}
	
	public Symbol Symbol { get; set; }
}

public class BonusFragmentGrantedAnimation : SlotAnimation
{
	/// <summary>
	/// Mandatory, and locks the UI for its full duration.
	/// </summary>
	public BonusFragmentGrantedAnimation(float duration)
	{
		CanLoop = false;
		Duration = duration;
		Mandatory = true;
        UILockTime = duration;
	}
}

public class BonusFragmentTradeAnimation : SlotAnimation 
{
	/// <summary>
	/// Not mandatory; it locks the UI for a fixed 0.5 seconds whatever its duration.
	/// </summary>
	public BonusFragmentTradeAnimation(float duration)
	{
		CanLoop = false;
		Duration = duration;
	    UILockTime = 0.5f;
	}
}

public class BonusFragmentResetAnimation : SlotAnimation
{
	/// <summary>
	/// Mandatory, and locks the UI for its full duration, like the granted animation.
	/// </summary>
	public BonusFragmentResetAnimation(float duration)
	{
		Duration = duration;
		CanLoop = false;
		Mandatory = true;
        UILockTime = duration;
	}
}

#endregion

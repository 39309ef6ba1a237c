/*
 * Bonus-round states for a state machine. The single-entry bonuses (pick, pyramid progressive,
 * wheel, find-pair) read the stake, ask the matching bonus machine for results, hand them to the
 * view, credit the user and zero flag resources such as Bonus and EndBonus, all inside one
 * EnterState. The deal-or-no-deal and hi-lo bonuses instead chain states. Each of these subscribes
 * to a view event on entry and unsubscribes on exit. Its handler calls StateMachine.TransitionTo
 * with a newly constructed next state that carries the bet and counters forward. Every state
 * reaches view, machine and user through the owning BonusStateMachine, so StateMachine must be
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;

/// <summary>
/// Shared base for bonus states. Each accessor casts StateMachine on every call, and if it is not a
/// BonusStateMachine the cast gives null and reading the member throws NullReferenceException.
/// </summary>
public class BonusState : BaseState
{

    public IBonusView View
    {
        get { return (StateMachine as BonusStateMachine).View; }
    }

    public BonusMachine Machine
    {
        get { return (StateMachine as BonusStateMachine).Machine; }
    }

    public User User
    {
        get { return (StateMachine as BonusStateMachine).User; }
    }

    /// <summary>
    /// With UseAnteResource the stake is the whole count of the resource named BonusFragment + Name
    /// + Ante, and UpdateResource is then given that amount negated, so the resource is debited by
    /// what was staked. Example: Name "Wheel" holding 50 gives bet 50 and a -50 update. Otherwise
    /// the user's BetAmount is returned and nothing is spent. The chained bonuses call this once
    /// and pass the value on rather than calling it per round.
    /// </summary>
    protected double GetAnteOrBet(BonusBaseConfig config)
    {
        double bet;
        if (config.UseAnteResource)
        {
            var ante = "BonusFragment" + config.Name + "Ante";

            bet = User.GetResource(ante).Count;
            User.UpdateResource(new Resource() { Name = ante, Count = -bet });
        }
        else
        {

            bet = User.BetAmount;
        }

        return bet;
    }

}

public class PickRandomGameState : BonusState
{
    public override void EnterState()
    {
        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        var pickBonus = Machine as PickRandomBonusMachine;

        Queue<Resource> allPicks;
        var finalPicks = pickBonus.BuildWinnings(GetAnteOrBet(pickBonus.Config), out allPicks);

        (View as IPickRandomBonusView).InitWinnings(finalPicks, allPicks);

        double totalWinnings = 0;
        // Only picks named Credits count toward TotalWinnings, though every pick, whatever its
        // name, is still passed to UpdateResources and DrainWinPoints.
        foreach (var pick in finalPicks)
        {
            if (pick.Name == "Credits")
            {
                totalWinnings += pick.Count;
            }
        }

        (StateMachine as BonusStateMachine).TotalWinnings = totalWinnings;
        User.UpdateResources(finalPicks.ToList());
        User.DrainWinPoints(finalPicks.ToList());
        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;

        base.EnterState();
    }

    public override void ExitState()
    {
        base.ExitState();
    }
}

/// <summary>
/// Game state for Pyramid Progressive Bonuses
/// </summary>
public class PyramidProgressiveGameState : BonusState
{
    /// <summary>
    /// Name of the jackpot pick found in EnterState. When several jackpot picks occur only the last
    /// is kept, and ExitState resets a jackpot only when this is non-empty.
    /// </summary>
    private string jackpot = string.Empty;
    /// <summary>
    /// Kept from EnterState so that ExitState, which runs later from the view's OnComplete, knows
    /// which machine's sessions and jackpot to update.
    /// </summary>
    private string machineName = string.Empty;

    public override void EnterState()
    {
        var stateMachine = StateMachine as BonusStateMachine;
        stateMachine.TotalWinnings = 0;

        var pickBonus = Machine as PyramidProgressiveMachine;

        Queue<Resource> allPicks;
        var finalPicks = pickBonus.BuildWinnings(User, GetAnteOrBet(pickBonus.Config), out allPicks);

        machineName = (Machine as PyramidProgressiveMachine).Config.Name;

        // Initialize the winnings and animate
        (View as IProgressiveBonusView).InitWinnings(finalPicks, allPicks);

        // Determine our total winnings
        double totalWinnings = 0;
        foreach (var pick in finalPicks)
        {
            if (pick.Name == "Credits")
            {
                totalWinnings += pick.Count;
            }
            else if (pick.Name.Contains("Jackpot"))
            {
                // A pick whose name contains Jackpot pays the machine's current jackpot value from
                // User.GetJackpot and adds one to JackpotsWon.
                jackpot = pick.Name;
                totalWinnings += User.GetJackpot(machineName, pick.Name);
                User.GetResource("JackpotsWon").Count++;
            }
        }

        // Update totals
        stateMachine.TotalWinnings = totalWinnings;
        User.UpdateResources(finalPicks.ToList());
        User.DrainWinPoints(finalPicks.ToList());
        User.GetResource("Bonus").Count = 0;
        // MoveUp is cleared only by this bonus, alongside the Bonus and EndBonus flags the other
        // states clear.
        User.GetResource("MoveUp").Count = 0;
        User.GetResource("EndBonus").Count = 0;

        // Handle any extra delayed jackpots
        HandleJackpot(machineName, "MiniJackpot");
        HandleJackpot(machineName, "MajorJackpot");
        HandleJackpot(machineName, "GrandJackpot");

        (View as PyramidProgressiveBonusView).OnComplete += ExitState;

        // ExitState was subscribed to the view's OnComplete just above, so this state's cleanup
        // runs when the view finishes its animation.
        base.EnterState();
        stateMachine.UI.UI.ShowProgressiveUI();
    }

    /// <summary>
    /// If the user holds any of the named jackpot resource, its count is zeroed and credits equal
    /// to GetJackpot(machineName, jackpot, 0) are added. A zero count does nothing.
    /// </summary>
    private void HandleJackpot(string machineName, string jackpot)
    {
        if (User.GetResource(jackpot).Count > 0)
        {
            User.GetResource(jackpot).Count = 0;
            User.UpdateResource(new Resource() { Name = "Credits", Count = User.GetJackpot(machineName, jackpot, 0) });
        }
    }

    /// <summary>
    /// Counts a jackpot session for the machine and resets the won jackpot, then unsubscribes from
    /// OnComplete so a later completion does not call this instance again.
    /// </summary>
    public override void ExitState()
    {
        // Reset jackpot
        User.IncrementJackpotSessions(machineName);

        if (!string.IsNullOrEmpty(this.jackpot))
        {
            User.ResetJackpot(machineName, this.jackpot);
        }
        (View as PyramidProgressiveBonusView).OnComplete -= ExitState;

        base.ExitState();
    }
}

public class WheelGameState : BonusState
{
    public override void EnterState()
    {
        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        var wheelBonus = Machine as WheelBonusMachine;
        var bet = GetAnteOrBet(wheelBonus.Config);
        // Each result step's Winning is multiplied by the bet. Example: bet 100 with steps of 2
        // and 5 pays 200 and 500, and TotalWinnings is 700.
        var queue = wheelBonus.GetResults(bet);
        var positions = wheelBonus.GetPositions();

        (View as WheelBonusView).InitSteps(queue, positions, bet);

        double totalWinnings = 0;

        var resourceQueue = new List<Resource>();
        foreach (var step in queue)
        {
            totalWinnings += (step.Winning * bet);

            // One Credits resource per step is queued, so UpdateResources and DrainWinPoints
            // receive each step separately.
            resourceQueue.Add(new Resource() { Name = "Credits", Count = step.Winning * bet});
        }

        (StateMachine as BonusStateMachine).TotalWinnings = totalWinnings;
        User.UpdateResources(resourceQueue);
        User.DrainWinPoints(resourceQueue);
        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;

        base.EnterState();
    }
}

public class FindPairGameState : BonusState
{
    public override void EnterState()
    {
        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        var findPairBonus = Machine as FindPairBonusMachine;

        Queue<GraphicAndResource> waypointQueue;

        Queue<GraphicAndResource> winningQueue = findPairBonus.BuildWinnings(GetAnteOrBet(findPairBonus.Config), out waypointQueue);

        // debug
        foreach (GraphicAndResource r in winningQueue.ToList())
        {
            Debug.Log("Fill: " + r.Count);
        }

        foreach (GraphicAndResource r in waypointQueue.ToList())
        {
            Debug.Log("NonWin: " + r.Count);
        }

        (View as FindPairBonusView).InitWinnings(winningQueue, waypointQueue);
        
        // Only the last entry of the winning queue is paid and reported as TotalWinnings, so that
        // entry is treated as the payout. An empty queue makes Last throw
        // InvalidOperationException.
        var lastResult = winningQueue.ToList().Last();
        (StateMachine as BonusStateMachine).TotalWinnings = lastResult.Count;

        User.UpdateResource(lastResult);
        User.DrainWinPoints(new List<Resource> {lastResult});

        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;

        base.EnterState();
    }
}

public class StartDealNoDealState : BonusState
{
    /// <summary>
    /// Stake taken once on entry and handed to each ChoicesDealNoDealState, so the ante is spent
    /// only once per bonus.
    /// </summary>
    public double Bet;

    public override void EnterState()
    {
        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        var dealBonus = Machine as DealNoDealBonusMachine;

        Bet = GetAnteOrBet(dealBonus.Config);

        base.EnterState();

        (View as DealNoDealBonusView).SetOfferInfo(dealBonus.MinOffer(Bet), dealBonus.MaxOffer(Bet), dealBonus.Config.NumPicks);
        (View as DealNoDealBonusView).OnBegin += StartDealNoDealState_OnBegin;
    }

    /// <summary>
    /// Fires when the view raises OnBegin and starts the first offer round with Config.NumPicks
    /// tries.
    /// </summary>
    void StartDealNoDealState_OnBegin()
    {
        StateMachine.TransitionTo(new ChoicesDealNoDealState(Bet, (Machine as DealNoDealBonusMachine).Config.NumPicks));
    }

    public override void ExitState()
    {
        (View as DealNoDealBonusView).OnBegin -= StartDealNoDealState_OnBegin;

        base.ExitState();
    }
}

/// <summary>
/// One offer round. A pass builds a new round with one fewer try, and a take moves to
/// TakeDealNoDealState paying this round's Amount.
/// </summary>
public class ChoicesDealNoDealState : BonusState
{
    public int RemainingTries;
    public double Amount;
    public double Bet;

    public ChoicesDealNoDealState(double bet, int remaining)
    {
        RemainingTries = remaining;
        Bet = bet;
    }

    void ChoicesDealNoDealState_OnPassDeal()
    {
        // The new round keeps the same bet and draws its own offer when it enters.
        StateMachine.TransitionTo(new ChoicesDealNoDealState(Bet, RemainingTries - 1));
    }

    void ChoicesDealNoDealState_OnTakeDeal()
    {
        StateMachine.TransitionTo(new TakeDealNoDealState(Amount));
    }

    public override void EnterState()
    {
        // A fresh offer is drawn on every entry, and this Amount is what a take pays.
        Amount = (Machine as DealNoDealBonusMachine).GetNextOffer(Bet);

        (View as DealNoDealBonusView).OnTakeDeal += ChoicesDealNoDealState_OnTakeDeal;
        (View as DealNoDealBonusView).OnPassDeal += ChoicesDealNoDealState_OnPassDeal;
        (View as DealNoDealBonusView).SetCurrentOffer(Amount, RemainingTries);

        base.EnterState();
    }

    /// <summary>
    /// Both handlers are detached so a later view event cannot trigger this finished round's
    /// transition.
    /// </summary>
    public override void ExitState()
    {
        base.ExitState();

        (View as DealNoDealBonusView).OnTakeDeal -= ChoicesDealNoDealState_OnTakeDeal;
        (View as DealNoDealBonusView).OnPassDeal -= ChoicesDealNoDealState_OnPassDeal;
    }
}

public class TakeDealNoDealState : BonusState
{
    private readonly double Amount;

    public TakeDealNoDealState(double amount)
    {
        Amount = amount;
    }

    /// <summary>
    /// Pays the accepted offer. It sets TotalWinnings, credits Amount as Credits, zeroes Bonus,
    /// tells the view to complete, and stores Amount as a quest resource named after the config
    /// with _Bonus_Result appended. If the state machine, view or machine is not the expected type,
    /// it calls ExitState and returns. The user is already credited before the view and machine
    /// checks run.
    /// </summary>
    public override void EnterState()
    {

        var machine = StateMachine as BonusStateMachine;
        if (machine == null)
        {
            ExitState();
            return;
        }
        machine.TotalWinnings = Amount;

        var resourceQueue = new List<Resource>();
        resourceQueue.Add(new Resource() { Count = Amount, Name = "Credits" });
        User.UpdateResources(resourceQueue);
        User.DrainWinPoints(resourceQueue);
        User.GetResource("Bonus").Count = 0;

        var bonusView = View as DealNoDealBonusView;

        if (bonusView == null)
        {
            ExitState();
            return;
        }

        bonusView.CompleteBonus(Amount);

        var dealMachine = (Machine as DealNoDealBonusMachine);
        if (dealMachine == null)
        {
            ExitState();
            return;
        }

        UserManager.Instance.SetQuestResource(dealMachine.Config.Name + "_Bonus_Result", Amount, false);

        base.EnterState();
    }
}

/// <summary>
/// Opens a hi-lo bonus. It sets up rewards from the stake, draws a first random value with no prior
/// value or choice, shows it with all buttons off, and waits for OnDisplayCompleted. That event
/// then starts the choices at step 0 out of GetTotalPicks steps.
/// </summary>
public class StartHiLoState : BonusState
{
    /// <summary>
    /// Filled through the out parameter of GetNextValue and carried into the first
    /// ChoicesHiLoState.
    /// </summary>
    int CurValue;
    double Bet;

    public override void EnterState()
    {
        var hilo = Machine as HiLoBonusMachine;

        Bet = GetAnteOrBet(hilo.Config);
        (View as HiLoBonusView).Init(hilo.GetRewards(Bet));

        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;


        (Machine as HiLoBonusMachine).GetNextValue(0, HiLoChoice.None, HiLoNextFilter.Random, out CurValue);

        (View as HiLoBonusView).DisplayValue(CurValue, true, true);

        (View as HiLoBonusView).OnDisplayCompleted += StartHiLoState_DisplayCompleted;

        (View as HiLoBonusView).SetButtonState(false, false, false, false);

        base.EnterState();
    }

    void StartHiLoState_DisplayCompleted()
    {
        StateMachine.TransitionTo(new ChoicesHiLoState(Bet, CurValue, 0, (Machine as HiLoBonusMachine).GetTotalPicks()));
    }

    public override void ExitState()
    {
        (View as HiLoBonusView).OnDisplayCompleted -= StartHiLoState_DisplayCompleted;

        base.ExitState();
    }
}

public class ChoicesHiLoState : BonusState
{
    int CurValue;
    int StepCount;
    int TotalSteps;
    double Bet;

    /// <summary>
    /// Carries the bet, the shown value and the step counters from the previous state.
    /// </summary>
    public ChoicesHiLoState(double bet, int value, int steps, int totalSteps)
    {
        CurValue = value;
        StepCount = steps;
        TotalSteps = totalSteps;
        Bet = bet;
    }

    /// <summary>
    /// The first two SetButtonState flags enable the Hi and Low buttons. Hi is offered unless the
    /// current value is 14, and Low unless it is 2.
    /// </summary>
    public override void EnterState()
    {
        (View as HiLoBonusView).OnHiLoChoice += ChoicesHiLoState_OnHiLoChoice;
        (View as HiLoBonusView).SetButtonState(CurValue != 14, CurValue != 2, false, false);

        base.EnterState();
    }

    /// <summary>
    /// After a choice both choice buttons are turned off and only the chosen side's highlight flag
    /// is set. ResultHiLoState then resolves the guess with the same bet, value and step counters.
    /// </summary>
    void ChoicesHiLoState_OnHiLoChoice(HiLoChoice choice)
    {
        (View as HiLoBonusView).SetButtonState(false, false, choice == HiLoChoice.Hi, choice == HiLoChoice.Low);
        StateMachine.TransitionTo(new ResultHiLoState(Bet, CurValue, choice, StepCount, TotalSteps));
    }

    public override void ExitState()
    {
        (View as HiLoBonusView).OnHiLoChoice -= ChoicesHiLoState_OnHiLoChoice;

        base.ExitState();
    }
}

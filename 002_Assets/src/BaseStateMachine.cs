/*
 * Holds the current state and swaps it with TransitionTo: exit the old state, attach the new one
 * to this machine, then enter it. The subclasses add the shared context states read through their
 * StateMachine: the user and UI, then the slot machine, view and last spin, and running winnings
 * for auto-spin and bonus play. The base constructor enters InitLoadingGameState before any
 * subclass constructor assigns those members.
 */
using UnityEngine;
using Engine;

public class BaseStateMachine
{

    public BaseState CurrentState { get; set; }

    public BaseStateMachine()
    {
        TransitionTo(new InitLoadingGameState());
    }

    /// <summary>
    /// A state may call TransitionTo from its own EnterState. The inner transition finishes first
    /// and CurrentState ends as the inner state. Passing null leaves the machine with no state.
    /// </summary>
    public void TransitionTo(BaseState newState)
    {
        if(CurrentState != null)
            CurrentState.ExitState();
        CurrentState = newState;
        if(CurrentState != null)
        {
            CurrentState.StateMachine = this;
            CurrentState.EnterState();
        }
    }
}

public class ScreenStateMachine : BaseStateMachine
{
    public User User { get; set; }
    public GameLogic UI { get; set; }

    public ScreenStateMachine(User user, GameLogic ui)
        : base()
    {
        User = user;
        UI = ui;
    }
}

public class SlotsStateMachine : ScreenStateMachine
{
    public SlotMachine SlotMachine { get; set; }
    public Spin LastSpin { get; set; }
    public SlotMachineView View { get; set; }
    public bool Autospinning { get; set; }

    public SlotsStateMachine(SlotMachine machine, User user, SlotMachineView view, GameLogic ui)
        : base(user, ui)
    {
        SlotMachine = machine;
        View = view;
    }
}

public class AutoSpinSlotsStateMachine : SlotsStateMachine
{
    /// <summary>
    /// Read by SpinningGameState to grant the last-free-spin bonus only when this is still 0.
    /// </summary>
    public double TotalWinnings { get; set; }

    public AutoSpinSlotsStateMachine(SlotMachine machine, User user, SlotMachineView view, GameLogic ui)
        : base(machine, user, view, ui)
    {
        TotalWinnings = 0.0;
    }
}

public class BonusStateMachine : ScreenStateMachine
{
    public BonusMachine Machine { get; set; }
    public IBonusView View { get; set; }
    public double TotalWinnings { get; set; }

    public BonusStateMachine(BonusMachine machine, User user, IBonusView view, GameLogic ui)
        : base(user, ui)
    {
        View = view;
        TotalWinnings = 0.0;
        Machine = machine;
    }
}

/*
 * Runs the slot machine screen as a chain of state objects swapped by
 * BaseStateMachine.TransitionTo. Each state subscribes to view and GameLogic events in EnterState
 * and unsubscribes in ExitState. A normal round goes Idle, Spinning, StopSpinning,
 * PreBonusCheckAnimation, then either PlayPreBonusCheckAnimationGameState or CheckBonusGameState.
 * SpinningGameState computes the spin result on entry and stores it as LastSpin on the
 * SlotsStateMachine, where later states read it. Spin results, the view, the user and the UI are
 * all reached through the machine, and auto-spin machines skip the bet check and some statistics.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Config;
using System;

public class BaseState
{
    /// <summary>
    /// Set in EnterState and cleared in ExitState, so delayed callbacks such as TimerComplete can
    /// tell whether their state is still current.
    /// </summary>
    public bool Active;

    public BaseState()
    {

    }

    /// <summary>
    /// Assigned by TransitionTo before EnterState runs, so states may use it inside EnterState.
    /// </summary>
    public BaseStateMachine StateMachine { get; set; }

    public virtual void EnterState()
    {
        Active = true;
    }

    public virtual void ExitState()
    {
        Active = false;
    }
}

public class SlotsGameState : BaseState
{
    public SlotsGameState()
    {

    }

    public SlotMachine SlotMachine
    {
        // Every accessor casts StateMachine with "as", so these states only work under a
        // SlotsStateMachine; under any other machine the cast gives null and the member access
        // throws.
        get { return (StateMachine as SlotsStateMachine).SlotMachine; }
    }

    public SlotMachineView View
    {
        get { return (StateMachine as SlotsStateMachine).View; }
    }

    public Spin LastSpin
    {
        get { return (StateMachine as SlotsStateMachine).LastSpin; }
        set { (StateMachine as SlotsStateMachine).LastSpin = value; }
    }

    public User User
    {
        get { return (StateMachine as SlotsStateMachine).User; }
    }

    public GameLogic GameLogic
    {
        get { return (StateMachine as SlotsStateMachine).UI; }
    }

    public bool Autospinning
    {
        get { return (StateMachine as SlotsStateMachine).Autospinning; }
    }

    public void AttemptSpin()
    {
        // Auto-spin machines go straight to spinning without checking the bet against credits.
        if(StateMachine is AutoSpinSlotsStateMachine)
        {
            StateMachine.TransitionTo(new SpinningGameState());
        }
        else
        {
            var currentBet = GameLogic.Bet;
            double adjustBetTo;
            if(AutoAdjustBet(out adjustBetTo))
            {
                // The bet returned by SetBet is written to GameLogic.Bet before the transition, so
                // the new spin state sees it.
                GameLogic.Bet = UserManager.Instance.SetBet(adjustBetTo);
                StateMachine.TransitionTo(new SpinningGameState());
            }
            else
            {
                GameLogic.UI.DisplayOutOfCreditsDialog();
                StatsManager.Instance.LogEvent("outOfCredits", new Dictionary<string, object>() { { "level", User.Level.LevelNum.ToString() }, { "machine", SlotMachine.Config.Name } });
                // On insufficient credits this re-enters Idle. The current idle instance is
                // exited, dropping its handlers, and a fresh one subscribes again.
                StateMachine.TransitionTo(new IdleGameState());
            }

            // Runs after whichever transition happened. If the checked bet is below both the bet
            // GameLogic held and MinQualifyingBet, the progressive UI is switched with true.
            if(adjustBetTo < currentBet && adjustBetTo < GameLogic.MinQualifyingBet)
            {
                GameLogic.ModifyProgressiveUI(true);
            }
        }
    }

    /// <summary>
    /// Only checks the bet; it never lowers it. newValue is the user's current BetAmount in both
    /// branches, and the result is false only when that bet exceeds Credits. Bet 100 with 50
    /// credits gives false; bet 100 with 100 credits gives true.
    /// </summary>
    public bool AutoAdjustBet(out double newValue)
    {
        
        double usedBet = UserManager.Instance.User.BetAmount;
        newValue = 0;
        if(usedBet > UserManager.Instance.User.Credits)
        {
            newValue = usedBet;
            return false;
        }
        else
        {
            newValue = usedBet;
            return true;
        }
    }

    public void TriggerDoubleOrNothing()
    {
        // Switches the UI from double-or-nothing to watch-to-earn, raises the double on the view,
        // then waits with CheckForBigWinAnimationState as the follow-up state.
        GameLogic.ToggleDoubleOrNothing(false);
        GameLogic.ToggleWatchToEarn(true);
        View.RaiseDouble();
        StateMachine.TransitionTo(new WaitGameState(new CheckForBigWinAnimationState()));
    }
}

public class IdleGameState : SlotsGameState
{

    public IdleGameState()
    {

    }

    public override void EnterState()
    {
        View.DragModeEnabled = true;
        View.OnSpin += UIBridge_Spin;
        GameLogic.OnDoubleOrNothing += TriggerDoubleOrNothing;
        BuffManager manager = UserManager.Instance.User.BuffManager;
        List<Engine.Buff> buffs = manager.GetValidActiveBuffs(SlotMachine.Config.Name, SlotMachine.Config.BetResource);
        // The secondary UI stays disabled while a melting sticky symbol buff is active for this
        // machine and bet resource.
        Buff sticky = buffs.Find(delegate(Engine.Buff b) {return b is MeltingStickySymbolBuff;});

        if(sticky == null)
        {
            GameLogic.SecondaryUIEnabled = true;
        }

        base.EnterState();
    }

    public override void ExitState()
    {
        // Handlers are bound to this instance, so they must be removed here or a later spin tap
        // would still run AttemptSpin from a state that is no longer current.
        View.OnSpin -= UIBridge_Spin;
        GameLogic.OnDoubleOrNothing -= TriggerDoubleOrNothing;
        GameLogic.SecondaryUIEnabled = false;
        base.ExitState();
    }

    private void UIBridge_Spin(object sender, EventArgs e)
    {
        // During auto-spin, spin taps in idle are ignored.
        if(!(StateMachine is AutoSpinSlotsStateMachine))
        {
            AttemptSpin();
        }
    }
}

public class SpinningGameState : SlotsGameState
{
    public SpinningGameState()
    {

    }

    public override void EnterState()
    {
        View.DragModeEnabled = false;
        GameLogic.LockSpinButton(0.2f);
        GameLogic.ToggleDoubleOrNothing(false);
        View.OnSpin += UIBridge_Spin;
        View.OnReelTouched += UIBridge_ReelTouched;
        // Schedules the automatic stop after the machine's first-stop time scaled by the speed
        // modifier. TimerComplete only acts while Active is true.
        View.AddTimerEntry(SlotMachine.Config.SpinTimeBeforeFirstStop * GameLogic.SpinSpeedModifier, TimerComplete);
        View.StartSpinningAllReels();
        View.SpinningStarted();

        base.EnterState();

        // Read before SlotMachine.Spin runs, and shown by UpdateCredits on manual spins.
        double previousCredits = User.Credits - User.BetAmount;

        if(!(StateMachine is AutoSpinSlotsStateMachine))
        {
            StatsManager.Instance.AppendHeartbeatStatsData("Outflow", SlotMachine.Config.Name, User.BetAmount);
        }

        // Counts this as a free spin or a paid spin by the FreeSpin resource count before the spin
        // is made.
        if(this.User.GetResource("FreeSpin").Count > 0)
        {
            StatsManager.Instance.AppendHeartbeatStatsData("Freespins", SlotMachine.Config.Name, 1);
        }
        else
        {
            StatsManager.Instance.AppendHeartbeatStatsData("Spins", SlotMachine.Config.Name, 1);
        }

        double previousExp = User.Exp; // used for the tracking of whether we should do a doober.

        var bonus = 0;
        

        var freeSpinsLeft = User.GetResource("FreeSpin").Count;
        // The extra bonus of 30 is passed only on an auto-spin machine with no winnings so far and
        // exactly one free spin left.
        if (StateMachine is AutoSpinSlotsStateMachine && ((AutoSpinSlotsStateMachine)StateMachine).TotalWinnings == 0 && freeSpinsLeft == 1.0)
        {
            bonus = 30;
        }
        bool managed = this.SlotMachine.Config.IsManaged();
        LastSpin = SlotMachine.Spin(User.BetAmount, User, GameConfig.Instance.CalculateLuck(User, UserManager.Instance.GetExperiment("E3")), bonus, UserManager.Instance.GetExpMultiplier(), managedMode: managed);
        StatsManager.Instance.FTUESpin();

        // Each ResourceGrant winning becomes a Resource named after its reward type, to be placed
        // on the reels for display.
        var resourceWins = LastSpin.Result.Winnings.FindAll(w => w is ResourceGrant);
        var HRResources = new List<Resource>();

        foreach(ResourceGrant rg in resourceWins)
        {
            HRResources.Add(new Resource(){Name = rg.Payout.RewardType});
        }

        string[] resourceTypes = {"Lightning", "Fire", "Water"};
        // The high-roller event is logged only if at least one grant is Lightning, Fire or Water.
        // The three totals are then summed over all winnings of the spin.
        var highRollerResourceWins = resourceWins.Where(w => resourceTypes.Contains(w.Payout.RewardType)).ToArray();
        if(highRollerResourceWins.Length > 0)
        {
            var stats = new Dictionary<string, object>();
            stats.Add("Lightning", LastSpin.AllWinnings().SumResource("Lightning"));
            stats.Add("Fire", LastSpin.AllWinnings().SumResource("Fire"));
            stats.Add("Water", LastSpin.AllWinnings().SumResource("Water"));

            StatsManager.Instance.LogEvent("HighRollerResourceCollect", stats);
        }

        // Gives each grant its own reel by removing a picked reel from symbolSpots, so there can
        // be at most ReelCount grants. With 5 reels and 2 grants the result might be reels 3 and
        // 0.
        var availableSpots = new List<int>();
        var symbolSpots = new List<int>();
        for(int i = 0; i < SlotMachine.Config.ReelCount; i++)
            symbolSpots.Add(i);
        System.Random random = new System.Random();
        for(int i = 0; i < HRResources.Count; i++)
        {
            int index = symbolSpots[random.Next(symbolSpots.Count)];
            availableSpots.Add(index);
            symbolSpots.Remove(index);
        }

        List<List<Resource>> resourceGrantSymbols = new List<List<Resource>>();

        // Builds one slot per strip position on every reel, all null, so the view can look entries
        // up by strip index.
        for(int i = 0; i < SlotMachine.Config.ReelCount; i++)
        {
            List<Resource> nullList = new List<Resource>();
            for(int j = 0; j < SlotMachine.Config.Layout[i].Count; j++)
            {
                nullList.Add(null);
            }
            resourceGrantSymbols.Add(nullList);
        }
            
        for(int i = 0; i < availableSpots.Count; i++)
        {
            int reel = availableSpots[i];
            // Picks a random visible row and wraps it on the strip. Final position 18, visible
            // rows 3, strip length 20 and offset 2 give (18 + 2) % 20 = 0. BuildAnimations reads
            // the slot back with the same formula.
            int pos = (LastSpin.Result.FinalPositions[reel] + random.Next(SlotMachine.Config.VisibleSymbolsPerReel)) % SlotMachine.Config.Layout[reel].Count;
            resourceGrantSymbols[reel][pos] = HRResources[i];
        }

        View.SetResourceGrantSymbols(resourceGrantSymbols);

        View.UpdateTeaseSwapSymbols();
        

        // Sticky symbols are refreshed only on machines with a StickyPattern, and only when
        // melting sticky buffs are active.
        if (!String.IsNullOrEmpty(SlotMachine.Config.StickyPattern))
        {
            List<StickySymbolBuff> stickies = new List<StickySymbolBuff>();

            var extantBuffs = User.BuffManager.GetValidActiveBuffs(SlotMachine.Config.Name, SlotMachine.Config.BetResource);
            foreach (var buff in extantBuffs)
            {
                if (buff is MeltingStickySymbolBuff )
                {
                    stickies.Add(buff as StickySymbolBuff);
                }
            }

            if(stickies.Count > 0)
            {
                View.DisplayAnimation(new UpdateStickySymbolsAnimation()
                    {
                        Stickies = stickies
                    });
            }
        }
        
        // SpinCount counts every spin, while BetCount and SumBets count only manual spins.
        User.Stats.SpinCount++;
        
        if(!(StateMachine is AutoSpinSlotsStateMachine))
        {
            User.Stats.BetCount++;
            User.Stats.SumBets += User.BetAmount;

            if(!User.Stats.HasSpunOnceThisSession)
            {
                User.Stats.HasSpunOnceThisSession = true;
                StatsManager.Instance.LogEvent("firstSpinClick", new Dictionary<string, object>() { { "playerLevel", User.Level.LevelNum.ToString() },
                                                                                                    { "machine", SlotMachine.Config.Name },
                                                                                                    { "betSize", User.BetAmount.ToString() } });
            }
        }

        // The experience bar is moved to the value before the spin plus SpinExp from this result.
        GameLogic.UI.UpdateExp(previousExp + LastSpin.Result.SpinExp, false);

        if(GameLogic.CurrentSlotMachine.Config.GrantMachineXP)
        {
            GameLogic.UI.UpdateMachineExp(View.GetMachineXP(), false);
        }

        if(StateMachine is AutoSpinSlotsStateMachine)
        {
            GameLogic.UI.ShowFreeSpinCount(Convert.ToInt32(User.GetResource("FreeSpin").Count));
            GameLogic.UI.UpdateNotif(Convert.ToInt32(User.GetResource("FreeSpin").Count) + " Free Spins Left!");
        }
        else
        {
            GameLogic.UI.UpdateNotif("Playing " + SlotMachine.Config.Paylines.Count + " lines - Good Luck!");
            GameLogic.UI.UpdateWin(0, false, true);
            GameLogic.UI.UpdateCredits(previousCredits, true);
        }

        if(LastSpin.Result.SpinExp > 0)
        {
            int numDoobers = View.GetNumberOfDoobers(LastSpin.Result.SpinExp, LastSpin.BetAmount);
            GameLogic.UI.SpinExp(numDoobers);
        }
    }

    public override void ExitState()
    {
        View.OnSpin -= UIBridge_Spin;
        View.OnReelTouched -= UIBridge_ReelTouched;
        base.ExitState();
    }

    /// <summary>
    /// Only acts while this state is still current, because the timer can fire after a spin tap or
    /// reel tap has already moved to StopSpinning. A null argument means no reel stops instantly.
    /// </summary>
    public void TimerComplete()
    {
        if(Active)
        {
            StateMachine.TransitionTo(new StopSpinningGameState(null));
        }
    }

    private void UIBridge_ReelTouched(object sender, ReelTouchedEventArgs e)
    {
        // Stopping a single reel by touch is gated on the experiment value being exactly 1.
        if(UserManager.Instance.GetExperiment("StopIndividualReels") == 1)
        {
            StateMachine.TransitionTo(new StopSpinningGameState(new List<int>() { e.ReelIndex }));
        }
    }

    private void UIBridge_Spin(object sender, EventArgs e)
    {
        // A spin tap while spinning stops every reel at once by listing all reel indices as
        // instant stops.
        var reels = new List<int>();
        for(int i = 0; i < SlotMachine.Config.ReelCount; i++)
            reels.Add(i);
        StateMachine.TransitionTo(new StopSpinningGameState(reels));
    }
}

public class StopSpinningGameState : SlotsGameState
{
    /// <summary>
    /// Reels whose stop timer fires at 0; the constructor turns null into an empty list.
    /// </summary>
    private List<int> InstantStops;
    private List<TimerEntry> StopTimers;
    private List<TimerEntry> EffectTimers;
    /// <summary>
    /// Counts OnSpinComplete events. The state moves on when this count reaches ReelCount.
    /// </summary>
    private int ReelsStopped;

    public StopSpinningGameState(List<int> instantStops = null)
    {
        ReelsStopped = 0;
        InstantStops = instantStops ?? new List<int>();
    }

    public override void EnterState()
    {
        this.View.OnSpinComplete += UIBridge_OnSpinComplete;
        View.OnReelTouched += UIBridge_OnReelTouched;

        View.OnSpin += View_OnSpin;

        SlotMachine.Config.ResetSymbolHitCounts();

        StopTimers = new List<TimerEntry>();
        EffectTimers = new List<TimerEntry>();

        float currentSpinTime = 0.0f;
        bool initiatedAnticipation = false;

        SuperSymbolVisualBuff superSymbolVisualBuff = null;

        // The variable is overwritten on every pass, so it ends up holding the super symbol buff
        // covering the last entry of InstantStops, or null if none covers it.
        foreach(int instantReelStop in InstantStops)
        {
            int j = instantReelStop;
            superSymbolVisualBuff = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b =>
                {
                    if(!(b is SuperSymbolVisualBuff))
                        return false;
                    SuperSymbolVisualBuff ssvb = (SuperSymbolVisualBuff)b;
                    return ssvb.X <= j && ssvb.X + ssvb.Size > j;
                }) as SuperSymbolVisualBuff;
        }
        if(superSymbolVisualBuff != null)
        {
            //the vault door effect is on. add the "Reels" that are part of the symbol to the instantstop ids
            for(int i = superSymbolVisualBuff.X; i < superSymbolVisualBuff.X + superSymbolVisualBuff.Size; i++)
            {
                if(!InstantStops.Contains(i))
                {
                    InstantStops.Add(i);
                }
            }
        }
        SyncReelStopData syncStopData = new SyncReelStopData();
        // Starts true and turns false after the first non-instant reel covered by a super symbol.
        // As a result, only the first covered reel adds spacing, and the rest stop at the same
        // time. For a super symbol over reels 1 and 2, reel 1 adds its spacing and reel 2 adds
        // none.
        bool prevAnimated = true;
        for(int i = 0; i < SlotMachine.Config.ReelCount; i++)
        {
            int curIndex = i;

            SuperSymbolVisualBuff superSymbolBuff = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b =>
                {
                if(!(b is SuperSymbolVisualBuff))
                    return false;
                SuperSymbolVisualBuff ssvb = (SuperSymbolVisualBuff)b;
                return ssvb.X <= i && ssvb.X + ssvb.Size > i;
            }) as SuperSymbolVisualBuff;
            bool currentAnimated = superSymbolBuff != null;

            // Marks the reel that ends an anticipation run, so its stop callback silences the
            // buildup sound.
            bool lastAnticipate = false;

            //instant stops would have no anticipation
            if(!InstantStops.Contains(curIndex))
            {
                bool anticipate = LastSpin.Result.AnticipationResults.Reels.Contains(i);

                SuperSymbolAnticipationResult superSymbolAnticipation = LastSpin.Result.AnticipationResults.SuperSymbols.Find(ss => ss.ReelIndex == i);

                if(anticipate || superSymbolAnticipation != null)
                {
                    if(superSymbolAnticipation != null)
                    {
                        EffectTimers.Add(View.AddTimerEntry(currentSpinTime,
                            () => View.ShowSuperSymbolHighlight(curIndex, superSymbolAnticipation.Size)));
                        // A super symbol of Size n starting at reel i ends the run when reel i + n
                        // - 1 is not itself an anticipation reel.
                        if(!LastSpin.Result.AnticipationResults.Reels.Contains(i + superSymbolAnticipation.Size - 1))
                        {
                            lastAnticipate = true;
                        }
                    }
                    else
                    {
                        if(anticipate)
                        {
                            EffectTimers.Add(View.AddTimerEntry(currentSpinTime, () => View.ShowReelHighlight(curIndex)));
                            if(!LastSpin.Result.AnticipationResults.Reels.Contains(i + 1))
                            {
                                lastAnticipate = true;
                            }
                        }
                    }

                    if(!initiatedAnticipation)
                    {
                        // The buildup sound and the reel speed change are scheduled once, half a
                        // unit after the first anticipating reel's time.
                        EffectTimers.Add(View.AddTimerEntry(currentSpinTime + 0.5f, () =>
                        {
                            SlotsAudioManager.Instance.PlaySound("AnticipationBuildup", View.MachineName);
                            View.ChangeReelSpeeds(SlotMachine.Config.AnticipationSpinningSpeed);
                        }));
                        initiatedAnticipation = true;
                    }

                    if(!currentAnimated || prevAnimated)
                    {
                        currentSpinTime += SlotMachine.Config.AnticiationSpinTimeBetweenEachStop * GameLogic.SpinSpeedModifier;
                    }
                }

                if(i != 0)
                {
                    //spacing between the reels. if current or previous reels are animated we don't want delay
                    if(!currentAnimated || prevAnimated)
                    {
                        currentSpinTime += SlotMachine.Config.SpinTimeBetweenEachStop * GameLogic.SpinSpeedModifier;
                    }
                }
                if(currentAnimated)
                {
                    prevAnimated = false;
                }
            }

            // Lists the anticipation rows for this reel with duplicates removed, for the view to
            // use on stop.
            List<Point2> antSyms = LastSpin.Result.AnticipationResults.Symbols.FindAll(v => v.x == i);
            List<int> antSymbols = new List<int>();
            foreach(Point2 sym in antSyms)
            {
                if(!antSymbols.Contains(Convert.ToInt32(sym.y)))
                    antSymbols.Add(Convert.ToInt32(sym.y));
            }

            SyncReelStopData currentSync = null;
            // All reels under a super symbol share one SyncReelStopData instance, so the view can
            // coordinate their stops.
            if(currentAnimated)
            {
                currentSync = syncStopData;
            }
            // Instant-stop reels fire at 0. The callback captures curIndex, antSymbols and
            // currentSync from this pass, not the loop counter.
            StopTimers.Add(View.AddTimerEntry(InstantStops.Contains(curIndex) ? 0.0f : currentSpinTime,
                                              () =>
                                              {
                if(lastAnticipate)
                    View.StopSounds();
                View.StopSpinning(curIndex, false, antSymbols, currentSync);
                View.HideAllHighlights();
            }));
        }
        base.EnterState();
    }

    void View_OnSpin(object sender, EventArgs e)
    {
        // StopTimers holds one entry per reel in reel order, so zeroing them all forces every reel
        // to stop. The effect timers are invalidated so highlights and the buildup do not start
        // afterwards.
        for(int i = 0; i < SlotMachine.Config.ReelCount; i++)
        {
            StopTimers[i].Time = 0.0f;
        }
        foreach(TimerEntry effectTimer in EffectTimers)
        {
            effectTimer.Valid = false;
        }
    }

    public override void ExitState()
    {
        View.OnSpin -= View_OnSpin;
        View.OnSpinComplete -= UIBridge_OnSpinComplete;
        View.OnReelTouched -= UIBridge_OnReelTouched;
        base.ExitState();
    }

    private void UIBridge_OnReelTouched(object sender, ReelTouchedEventArgs e)
    {
        // Works because timers were added in reel order, so the reel index is also the timer
        // index.
        StopTimers[e.ReelIndex].Time = 0.0f;
    }

    void UIBridge_OnSpinComplete(object sender, SpinCompleteEventArgs e)
    {
        ReelsStopped++;
        if(ReelsStopped == SlotMachine.Config.ReelCount)
        {
            View.SpinningComplete();
            // Moves on only after every reel has reported completion, whatever order the stops
            // came in.
            StateMachine.TransitionTo(new PreBonusCheckAnimationState());
        }
    }
}

public class PreBonusCheckAnimationState : SlotsGameState
{
    public PreBonusCheckAnimationState()
    {

    }

    public override void EnterState()
    {
        // Activates first because TransitionTo below exits this state synchronously.
        base.EnterState();

        float maxLockTime = 0.0f;

        var animations = BuildAnimations();
        if(animations.Count > 0)
        {
            StateMachine.TransitionTo(new PlayPreBonusCheckAnimationGameState(animations));

            foreach(SlotAnimation anim in animations)
            {
                // The lock is the sum of every UILockTime, not the largest. Resource grants at 0,
                // the 1.0 delay and a bonus fragment give 1.0 plus the fragment's lock time.
                maxLockTime += anim.UILockTime;
            }

            GameLogic.LockSpinButton(maxLockTime);
        }
        else
        {
            StateMachine.TransitionTo(new CheckBonusGameState());
        }
    }

    /// <summary>
    /// Orders animations as resource grants by reel then visible row, then a 1.0 delay if any grant
    /// exists, then the bonus fragment. The fragment is added only when in-machine progression is
    /// on and the winnings contain the progress meter's resource.
    /// </summary>
    public List<SlotAnimation> BuildAnimations()
    {
        List<SlotAnimation> animations = new List<SlotAnimation>();

        for(int i = 0; i < View.Reels.Count; i++)
        {

            var symbols = View.Reels[i].ResourceGrantSymbols;
            if(symbols != null)
            {
                for(int pos = 0; pos < SlotMachine.Config.VisibleSymbolsPerReel; pos++)
                {
                    int index = ((LastSpin.Result.FinalPositions[i] + pos) % SlotMachine.Config.Layout[i].Count);
                    var symbol = symbols[index];

                    if(symbol != null)
                        animations.Add(new ResouceGrantAnimation()
                            {
                                Resource = symbol,
                                ReelIndex = i,
                                ReelPos = pos
                            });
                }
            }
        }

        if(animations.Count > 0)
        {
            animations.Add(new DelayAnimation(1.0f));
        }

        if(GameLogic.InMachineProgressionEnabled &&
            LastSpin.AllWinnings().Exists(r => r.Name == GameLogic.ProgressMeter.NamespacedResource))
        {
            animations.Add(new BonusFragmentGrantedAnimation(GameLogic.ProgressMeter.StepAnimationTime));
        }
     
        return animations;
    }
}

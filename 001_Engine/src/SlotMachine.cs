/*
 * Runs one slot-machine spin for a user: it picks a stop on each reel, either by weighted random
 * choice or from a predetermined managed result, reads the visible window with an optional shift,
 * and lets the user's BuffManager clear or add sticky and special-symbol buffs before
 * CalculateResultsForLayout scores the grid. Spin then charges the bet resource, grants
 * experience, machine XP and level-up rewards, and applies winnings, conditional grants and
 * resource trades. On high-roller machines it also updates achievement counters. In managed mode,
 * GetManagedResultType chooses which result category to pull from the MachineResultCollection,
 * updating the user's spin counters and result mode, and PostSpinManagedWeightCheck runs after the
 * spin. A single per-instance Random, seeded from a shared static one, drives every random choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Config;
using Engine.Machine;

namespace Engine
{
    public class SlotMachine
    {
        /// <summary>
        /// Shared source of seeds: each machine draws one number from it to seed its own Rand, so
        /// every instance gets its own sequence from one common generator.
        /// </summary>
        private static Random RandSeed = new Random();
        /// <summary>
        /// Per-machine generator used for reel stops, managed result lookups, the managed outcome
        /// roll and resource-grant loot rolls.
        /// </summary>
        private Random Rand;
        private SlotConfig config;
        /// <summary>
        /// Defaults to null and is read only on managed paths (Spin with managedMode and
        /// GetManagedResultType), so a machine run in managed mode needs a collection passed to the
        /// constructor.
        /// </summary>
        private MachineResultCollection resultsCollection;

        public SlotMachine(SlotConfig slotConfig, MachineResultCollection results = null)
        {
            config = slotConfig;
            Rand = new Random(RandSeed.Next());
            resultsCollection = results;
        }

        public SlotConfig Config
        {
            get { return config; }
        }

        /// <summary>
        /// Machine-specific bets take priority; an empty list for the level falls back to the
        /// global GameConfig bets for that level.
        /// </summary>
        public List<Bet> GetBetsForLevel(int level)
        {
            List<Bet> result = config.GetBetsForLevel(level);
            if (result.Count == 0)
            {
                return GameConfig.Instance.GetBetsForLevel(level);
            }
            return result;
        }

        /// <summary>
        /// With ScalingBet the spin costs the bet amount itself, so the user must hold at least bet
        /// of the bet resource; otherwise a spin costs exactly 1. Example: bet 50 with 30 held
        /// returns false for a scaling machine and true for a non-scaling one.
        /// </summary>
        public bool CanSpin(double bet, User user)
        {
            Resource resource = user.GetResource(this.Config.BetResource);
            if (config.ScalingBet && resource.Count < bet)
            {
                return false;
            }
            if (!config.ScalingBet && resource.Count < 1)
            {
                return false;
            }
            return true;
        }

        // variables should be setup for animation such as SpinResult before it is called
        public Spin Spin(double bet, User user, 
                double luckFactor=0, 
                int retryCount=0, 
                double expMultiplier = 1, 
                bool verbose = false, 
                bool managedMode = false,
                bool ignoreManagedBands = false,
                bool simulationMode = false
            )
        {
            // Grid of visible symbols, one ReelSymbols per reel in layout order;
            // CalculateResultsForLayout later overwrites cells covered by sticky buffs.
            MachineSymbols visibleSymbols = new MachineSymbols();
            List<Buff> stickyBuff = null;


            // Before new stops are picked, melting sticky buffs whose turns have run out and all
            // hidden, super-stack and super-symbol buffs are removed, so they do not affect this
            // spin's grid. They are gathered first and removed in a second pass, so the enumerated
            // list is not changed during the loop.
            List<Buff> clearedOutStickyBuffs = new List<Buff>();
            List<Buff> activeBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);
            foreach(Buff buff in activeBuffs)
            {
                if (buff is MeltingStickySymbolBuff)
                {
                    MeltingStickySymbolBuff stickySymbol = buff as MeltingStickySymbolBuff;
                    if (stickySymbol.TurnsRemaining <= 0)
                    {
                        clearedOutStickyBuffs.Add(stickySymbol);
                    }
                }
                else if (buff is SyncHiddenSymbolBuff || buff is SuperStackSymbolBuff || buff is SuperStackVisualBuff || buff is SuperSymbolReplaceBuff || buff is SuperSymbolVisualBuff)
                {
                    clearedOutStickyBuffs.Add(buff);
                }
            }
            foreach (Buff buff in clearedOutStickyBuffs)
            {
                user.BuffManager.ActiveBuffs.Remove(buff);
            }

            // Snapshot of the active achievements taken before this spin changes any counters; the
            // high-roller block at the end checks this list to find which ones became complete
            // during the spin.
            List<Engine.Config.Achievement> acievements = GameConfig.Instance.GetActiveAchievements(user);
            int i = 0;
            List<int> positions = new List<int>();
            List<int> positionShifts = new List<int>();

            WeightedResultString result = null;
            List<int> managedPositions = null;
            // Managed mode pulls a predetermined result of a chosen type. hasNonCreditBands is
            // passed as ignoreThresholdCounters, so machines betting anything other than Credits
            // skip the forced big-win, free-spin, bonus and any-win checks.
            if (managedMode)
            {
                bool hasNonCreditBands = this.Config.BetResource != "Credits";
                result = resultsCollection.GetResult(GetManagedResultType(user, ignoreManagedBands, hasNonCreditBands), Rand);
                // A null result leaves managedPositions null, so every reel falls back to the
                // weighted random stop below.
                if (result != null)
                    managedPositions = result.GetReelPositions();
            }

            // Reels are processed in layout order, and positions.Count equals the index of the
            // current reel, which is why it is used to index managedPositions.
            foreach (WeightedReelLayout reel in config.Layout)
            {
                int position = 0;
                if (managedPositions != null)
                {
                    position = managedPositions[positions.Count];
                }
                else
                {
                    // Calculate total number of stops
                    int totalWeight = 0;
                    foreach(WeightedSymbol weightedSymbol in reel)
                    {
                        totalWeight += weightedSymbol.GetWeight(luckFactor);
                    }

                    // Pick a stopping position
                    int randomWeight = Rand.Next(totalWeight);
                    // Walks the reel and adds each symbol's weight until the running total passes
                    // randomWeight; position ends as that symbol's index. Example: weights 2, 3, 5
                    // (total 10) and randomWeight 4: at j=0, 0+2 is not above 4, so position
                    // becomes 1 and the total 2; at j=1, 2+3=5 is above 4, so it stops with
                    // position 1.
                    int accumulatedStops = 0;
                    for(int j = 0; j < reel.Count; j++)
                    {
                        if (accumulatedStops + reel[j].GetWeight(luckFactor) > randomWeight)
                            break;

                        position++;
                        accumulatedStops += reel[j].GetWeight(luckFactor);
                    }
                    // Position can reach reel.Count only if the loop never breaks, meaning no
                    // symbol's weight covered randomWeight; that case is raised as an error.
                    if(position >= reel.Count)
                    {
                        throw new Exception("Index issue!!!");
                    }
                    if (verbose)
                    {
                        Console.WriteLine("Index: " + position+" "+totalWeight);
                    }
                }

                // The unshifted stop is recorded here; any window shift is kept separately in
                // positionShifts so both values reach the SpinResult.
                positions.Add(position);

                // Calculate the visible symbols
                int shift = 0;
                // First pass over the window looks for shift markers: a "+" symbol in one of the
                // last two rows moves the window down by 2 (last row) or 1 (second to last), and a
                // "-" symbol in row 0 or 1 moves it up by 2 or 1. Later rows overwrite earlier
                // matches. Example with 3 visible rows: "+" at row 2 gives shift 2, and "+" at row
                // 1 gives shift 1.
                for (int j = 0; j < config.VisibleSymbolsPerReel; j++)
                {
                    Symbol symbol = null;
                    // The modulo wraps windows that start near the end of the reel back to its
                    // first entries.
                    int index = (position + j) % reel.Count; ;

                    symbol = reel[index].Symbol;

                    WeightedSymbol neighborSymbol = reel[index];
                    // checks for the shift type of the symbol and create a shift for the line
                    if (symbol != null)
                    {
                        if (neighborSymbol.ShiftType == "+")
                        {
                            if (j >= config.VisibleSymbolsPerReel - 2)
                            {
                                if (j == config.VisibleSymbolsPerReel - 1)      
                                    shift = 2;
                                else if (j == config.VisibleSymbolsPerReel - 2)
                                    shift = 1;

                            }
                        }
                        else if (neighborSymbol.ShiftType == "-")
                        {
                            if (j <= 1)
                            {
                                if (j == 0)                                     
                                    shift = -2;
                                else if (j == 1)
                                    shift = -1;
                            }
                        }
                    }
                }
                positionShifts.Add(shift);

                // Grab whatever tiles should be visible with shift added to the index

                ReelSymbols visibleReelSymbols = new ReelSymbols();
                // Second pass reads the window with the shift applied. Adding reel.Count keeps the
                // left operand non-negative for negative shifts, because C# % keeps the sign of
                // the dividend. Example: position 0, row 0, shift -2 on a 20-entry reel gives
                // (0+0-2+20)%20 = 18.
                for (int j = 0; j < config.VisibleSymbolsPerReel; j++)
                {

                    Symbol symbol = null;
                    //check the shift for graphic library
                    int index = (position + j + shift + reel.Count) % reel.Count;

                    symbol = reel[index].Symbol;

                    if (symbol != null)
                    {
                        visibleReelSymbols.Add(symbol);
                    }
                    else
                    {
                        throw new Exception("Symbol not found!");
                    }
                }
                // One ReelSymbols is added per reel, so visibleSymbols[x][y] addresses reel x, row
                // y, the same layout the sticky buffs use.
                visibleSymbols.Add(visibleReelSymbols);
                i++;
            }

            // Check if we have any wilds, one per reel and if they stay on the reel, will start gravity spins
            if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "Wilds")
            {
                // Every visible cell is offered to TryAddStickyWild. Each call reassigns
                // stickyBuff, so it ends holding the list from the last call; the retry path below
                // uses it to roll back buffs.
                for (int j = 0; j < visibleSymbols.Count; j++)
                {
                    for (int k = 0; k < visibleSymbols[j].Count; k++)
                    {
                        stickyBuff = user.BuffManager.TryAddStickyWild(j, k, visibleSymbols[j][k], config.Name, config.BetResource);
                    }
                }
            }
            // Check if we have any wilds, one per reel and if they stay on the reel, will start gravity melt
            else if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "MeltingWilds")
            {
                // StickyClearPattern is read as "Spins:N"; any other shape keeps the default of 3
                // turns. Example: "Spins:5" gives 5. A non-numeric N makes Convert.ToInt32 throw a
                // FormatException.
                string[] spin = config.StickyClearPattern.Split(':');
                // Timer to clear wilds on reels is 3 spins if sticky clear pattern doesnt specify
                int spins = 3;
                if (spin.Length == 2 && spin[0] == "Spins")
                {
                    // Sticky clear pattern specifies spins, extract the number
                    spins = Convert.ToInt32(spin[1]);
                }
                for (int j = 0; j < visibleSymbols.Count; j++)
                {
                    for (int k = 0; k < visibleSymbols[j].Count; k++)
                    {
                        stickyBuff = user.BuffManager.TryAddMeltingStickyWild(j, k, visibleSymbols[j][k], spins, config.Name, config.BetResource, visibleSymbols[j].Count);
                    }
                }
            }
            // Check if sticky pattern is sync hidden, if so try to add sync hidden
            else if (!managedMode || result == null)
            {
                if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "SyncHidden")
                {
                    stickyBuff = user.BuffManager.TryAddSyncHidden(visibleSymbols, config.Symbols, config.Name, config.BetResource);
                }
                else if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "SuperStack")
                {
                    stickyBuff = user.BuffManager.TryAddSuperStacks(visibleSymbols, config.MechanicWeights, config.Name, config.BetResource);
                }

                if (config.SuperSymbols != null && config.SuperSymbols.Count > 0)
                {
                    // Figure out the smallest visible reel
                    int leastVisible = config.Layout[0].Count;
                    foreach (WeightedReelLayout layout in config.Layout)
                    {
                        WeightedReelLayout reel = layout;
                        if (reel.Count < leastVisible)
                        {
                            leastVisible = reel.Count;
                        }
                    }

                    stickyBuff = user.BuffManager.TryAddSuperSymbols(config.Symbols, config.SuperSymbols, config.Name, config.BetResource, visibleSymbols[0].Count, leastVisible);
                }
            }
            else
            {
                if (config.StickyPattern == "SuperStack")
                {
                    // Predetermined variants receive the managed result, so the stack and
                    // hidden-symbol outcomes come from the chosen result rather than a new roll.
                    stickyBuff = user.BuffManager.TryAddPredeterminedSuperStacks(result, visibleSymbols, config.MechanicWeights, config.Name, config.BetResource);
                }
                else if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "SyncHidden")
                {
                    stickyBuff = user.BuffManager.TryAddPredeterminedSyncHidden(result, visibleSymbols, config.Symbols, config.Name, config.BetResource);
                }

                if (config.SuperSymbols != null && config.SuperSymbols.Count > 0)
                {
                    // Figure out the smallest visible reel
                    int leastVisible = config.Layout[0].Count;
                    foreach (WeightedReelLayout layout in config.Layout)
                    {
                        WeightedReelLayout reel = layout;
                        if (reel.Count < leastVisible)
                        {
                            leastVisible = reel.Count;
                        }
                    }

                    stickyBuff = user.BuffManager.TryAddPredeterminedSuperSymbols(result, config.Symbols, config.SuperSymbols, config.Name, config.BetResource, visibleSymbols[0].Count, leastVisible);
                }

            }
            // Calculate the spin result from the grid of visible symbols
            SpinResult spinResult = CalculateResultsForLayout(visibleSymbols, user);
            // Stops and shifts are stored with the result so the client can place each reel as it
            // was when the spin was scored.
            spinResult.FinalPositions = positions;
            spinResult.PositionShifts = positionShifts;

            Spin toReturn = new Spin {BetAmount = bet, Result = spinResult, User = user};

            // A retry discards any spin without a Credits winning and spins again recursively with
            // retryCount-1. This happens before the bet is charged, so discarded spins cost
            // nothing and do not tick melting buffs. Example: retryCount 3 gives up to four spins,
            // and the one at retryCount 0 is accepted whatever it pays.
            if (retryCount > 0 && toReturn.Result.Winnings.Find(w => w.Payout.RewardType == "Credits") == null)
            {
                // fsRetry rises only when a spin started with retryCount exactly 30 fails to pay
                // Credits, so it counts retry chains rather than individual respins.
                if (retryCount == 30)
                {
                    user.GetResource("fsRetry").Count++;
                }
                // Removes the buffs in stickyBuff, the list returned by the last Try* call, so
                // they do not persist into the respin.
                if (stickyBuff != null)
                {
                    foreach (Buff buff in stickyBuff)
                    {
                        if (user.BuffManager.ActiveBuffs.Contains(buff))
                        {
                            user.BuffManager.ActiveBuffs.Remove(buff);
                        }
                    }
                    stickyBuff.Clear();
                    stickyBuff = null;
                }

                return Spin(bet, user, luckFactor, retryCount-1, expMultiplier, verbose, managedMode, ignoreManagedBands, simulationMode);
            }
            else
            {
                // Only the accepted spin ticks down melting sticky buffs; a buff reaching 0 is
                // removed at the start of the next spin.
                activeBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);
                foreach (Buff buff in activeBuffs)
                {
                    if (buff is MeltingStickySymbolBuff)
                    {
                        MeltingStickySymbolBuff stickySymbol = buff as MeltingStickySymbolBuff;
                        stickySymbol.TurnsRemaining--;
                    }
                }
            }

            // Cost matches CanSpin: 1 per spin, or the bet amount on ScalingBet machines. It is
            // applied as a negative count.
            double decreasement = 1;
            if (this.Config.ScalingBet)
                decreasement = bet;

            user.UpdateResource(new Resource {Name = this.Config.BetResource, Count = -decreasement});

            // Add the experience
            if (expMultiplier < 1)
                expMultiplier = 1;

            // Base spin experience is the level multiplier times the bet times expMultiplier, with
            // expMultiplier raised to at least 1 above. Example: 0.5 × 100 × 2 = 100.
            spinResult.SpinExp = user.Level.ExpSpinMultiplier*bet*expMultiplier;
            // winnings is taken here, before conditional grants and trades are added to
            // spinResult.Winnings, so those later entries do not feed the Exp, Credits and drain
            // steps that use this variable.
            var winnings = toReturn.AllWinnings();

            // High-roller spins earn no base experience here, which also leaves the machine XP
            // step below with 0 from SpinExp; every spin counts toward the "Times" spin
            // achievement.
            if (config.HighRoller)
            {
                spinResult.SpinExp = 0; // determined in Achievement Complete Buff
                TriggerAchievement(AchievementAction.Spin, "Times", AchievementProgress.Increment, 1, user);

                string achievementResKey = "HRLastDaySpin";

                // Days are counted from a fixed reference day, and HRLastDaySpin holds the day
                // number of the last counted spin. An elapsed value of 0 does nothing, 1 extends
                // the streak, and more than 1 resets it and counts today as its first day.
                // Example: last 100 and today 102 resets the count, then increments it to 1.
                DateTime dtLastDayAchieved = new DateTime(2000, 1, 1);
                int lastDay = (int)user.GetResource(achievementResKey).Count;
                int today = (int)(DateTime.Now - dtLastDayAchieved).TotalDays;
                int elapsed = today - lastDay;
                if (elapsed >= 1)
                {
                    if(elapsed > 1)
                        TriggerAchievement(AchievementAction.Spin, "Days", AchievementProgress.Reset, 0, user); // if over a day reset count

                    // Storing today's number makes further spins on the same day give an elapsed
                    // value of 0.
                    user.Resources[achievementResKey] = new Resource {Name = achievementResKey, Count = today};

                    TriggerAchievement(AchievementAction.Spin, "Days", AchievementProgress.Increment, 1, user);
                }


                user.Stats.HighRollerTotalSpins++;
                user.Stats.HighRollerTierSpins++;
                // The tier start date is set once, on the first high-roller spin after it was
                // cleared.
                if(user.Stats.HighRollerTierStartDate == null)
                    user.Stats.HighRollerTierStartDate = DateTime.UtcNow;
            }

            // Add the experience to the resources
            user.UpdateResource(new Resource { Name = "Exp", Count = spinResult.SpinExp });

            // Machine XP adds the base SpinExp plus the sum of this spin's Exp winnings, taken
            // before expMultiplier is applied to them below, and compares the machine level before
            // and after to detect level-ups.
            if (this.Config.GrantMachineXP)
            {
                string machineLevelKey = GameConfig.GetMachineXPResourceKey(this.Config.Name);

                MachineLevel previousLevel =
                    GameConfig.Instance.GetMachineLevelForXP(user.GetResource(machineLevelKey).Count,
                        this.Config.MachineRarity);

                double xpAmount = spinResult.SpinExp;

                user.UpdateResource(new Resource {Name = machineLevelKey, Count = xpAmount});

                IEnumerable<Resource> expResults = winnings.Where(r => r.Name == "Exp");
                double expAfterMultipliers = 0;
                foreach (Resource resource in expResults)
                {
                    expAfterMultipliers += resource.Count;
                }
                user.UpdateResource(new Resource { Name = machineLevelKey, Count = expAfterMultipliers });

                MachineLevel machineLevel =
                    GameConfig.Instance.GetMachineLevelForXP(user.GetResource(machineLevelKey).Count,
                        this.Config.MachineRarity);

                if (previousLevel.Level < machineLevel.Level)
                {
                    // Level up the User.
                    double wheelSpinsRewarded = 0;
                    double creditsRewarded = 0;
                    int rarityIndex = this.Config.MachineRarity-1;

                    // Steps one level at a time: the entry at index previousLevel.Level is taken
                    // as the next level until machineLevel is reached. Rewards come from column
                    // MachineRarity-1 and are skipped when that column is out of range. Example:
                    // rarity 2, going from level 3 to 5, adds LevelUpCreditReward[1] of both
                    // entries visited.
                    while (previousLevel.Level < machineLevel.Level)
                    {
                        previousLevel = GameConfig.Instance.MachineLevels[previousLevel.Level];
                        if (rarityIndex >= 0 && rarityIndex < previousLevel.LevelUpCreditReward.Length)
                        {
                            creditsRewarded += previousLevel.LevelUpCreditReward[rarityIndex];
                        }
                        if (rarityIndex >= 0 && rarityIndex < previousLevel.LevelUpSpinReward.Length)
                        {
                            wheelSpinsRewarded += previousLevel.LevelUpSpinReward[rarityIndex];
                        }
                    }

                    // MachineLevelUp is reported only when the level-ups granted something.
                    // Credits are added directly and wheel spins go to the lobby wheel resource.
                    if (creditsRewarded > 0 || wheelSpinsRewarded > 0)
                    {
                        spinResult.MachineLevelUp = new MachineLevelUp
                        {
                            Level = machineLevel,
                            GrantedWheelSpins = wheelSpinsRewarded,
                            GrantedCredits = creditsRewarded
                        };

                        if (creditsRewarded > 0)
                            user.Credits += creditsRewarded;

                        if (wheelSpinsRewarded > 0)
                            user.UpdateResource(new Resource
                            {
                                Name = LobbyWheelMachine.SpinAmountKey,
                                Count = wheelSpinsRewarded
                            });
                    }
                }
            }

            // expMultiplier scales Exp winnings in place after machine XP has read them, so
            // machine XP counts them unmultiplied while the user's Exp balance gets the multiplied
            // amount.
            foreach (Resource r in winnings)
            {
                if(r.Name == "Exp")
                    r.Count *= expMultiplier;
            }
            user.UpdateResources(winnings);

            // Called after the winnings are applied, with the same list.
            user.DrainWinPoints(winnings);

            // Resource Grants
            if (this.Config.ConditionalGrants != null)
            {
                foreach (ConditionalResourceGrant grant in this.Config.ConditionalGrants)
                {
                    // A grant fires when the user's source resource equals the required count
                    // exactly and this spin's winnings included that resource, so reaching the
                    // threshold on this spin triggers it. Example: a source count of 10 fires only
                    // if the balance is exactly 10 after this spin's Gems win.
                    if (user.GetResource(grant.SourceResource.Name).Count == grant.SourceResource.Count && winnings.Exists(r => r.Name == grant.SourceResource.Name))
                    {
                        Resource resource = new Resource
                        {
                            Name = grant.ResultResource.Name,
                            Count = grant.Scaling ? Payout.CalculatedScaledPayout(grant.ResultResource.Count, user.BetAmount, user, 1, grant.ResultResource.Name=="Exp") : grant.ResultResource.Count
                        };
                        user.UpdateResource(resource);

                        spinResult.Winnings.Add(new ConditionalGrantResult
                        {
                            GrantSource = grant.SourceResource.Name,
                            Payout = new Payout
                            {
                                RewardType = resource.Name,
                                Amount = grant.ResultResource.Count
                            }
                        });
                    }
                }
            }

            // Resource Trades
            if (this.Config.ResourceTrades != null)
            {
                foreach (ResourceTrade trade in this.Config.ResourceTrades)
                {
                    // A trade runs at most once per spin when the balance reaches the source
                    // count, even if the user holds several multiples. Both sides are recorded as
                    // winnings, the source with a negative amount.
                    if (user.GetResource(trade.SourceResource.Name).Count >= trade.SourceResource.Count)
                    {
                        user.UpdateResources(trade.GenerateTradeList());

                        spinResult.Winnings.Add(new TradeSource
                        {
                            Payout = new Payout
                            {
                                RewardType = trade.SourceResource.Name,
                                Amount = -trade.SourceResource.Count
                            }
                        });

                        spinResult.Winnings.Add(new TradeResult
                        {
                            Payout = new Payout
                            {
                                RewardType = trade.ResultResource.Name,
                                Amount = trade.ResultResource.Count
                            }
                        });
                    }
                }
            }
            // Sums only Credits from winnings taken before grants and trades; a total of 0 counts
            // as a loss for the streak achievements.
            var credits = winnings.Sum(resource => resource.Name == "Credits" ? resource.Count : 0);

            // Ignore milestone updates for re-triggered spins.
            if (config.HighRoller && !simulationMode)
            {
                // Achievements
                foreach (Winning win in spinResult.Winnings)
                {
                    // Each line win counts toward the achievement for its symbol, and a payout
                    // with Count 5 also counts as five of a kind.
                    if (win is WinningLine)
                    {
                        TriggerAchievement(AchievementAction.Win, win.Payout.Symbol.Name, AchievementProgress.Increment, 1, user);
                        if (win.Payout.Count == 5)
                        {
                            TriggerAchievement(AchievementAction.FiveOfKind, null, AchievementProgress.Increment, 1, user);
                        }
                    }
                    else if (win is WinningScatter)
                    {
                        // Only scatters that pay FreeSpin count toward the free-spin achievement.
                        if (win.Payout.RewardType == "FreeSpin")
                        {
                            TriggerAchievement(AchievementAction.FreeSpin, null, AchievementProgress.Increment, 1, user);
                        }
                    }
                    else if (win is ResourceGrant)
                    {
                        // Resource grants add their payout amount, not 1, to the collect
                        // achievement for that resource.
                        TriggerAchievement(AchievementAction.Collect, win.Payout.RewardType, AchievementProgress.Increment, win.Payout.Amount, user);
                    }
                }

                // Wins and Losses
                if (credits == 0)
                {
                    // Loss
                    TriggerAchievement(AchievementAction.Spin, "Lose", AchievementProgress.Increment, 1, user);
                    // Win and loss streaks are kept apart: each result increments its own counter
                    // and resets the other to 0.
                    TriggerAchievement(AchievementAction.Spin, "Win", AchievementProgress.Reset, 0, user);
                }
                else
                {
                    // Win
                    TriggerAchievement(AchievementAction.Spin, "Win", AchievementProgress.Increment, 1, user);
                    TriggerAchievement(AchievementAction.Spin, "Lose", AchievementProgress.Reset, 0, user);

                    // Tiers are checked from highest to lowest and only one fires. Example: bet 10
                    // with thresholds 50, 25 and 10 gives EpicWin for 500 credits, MegaWin for
                    // 250, BigWin for 100 and nothing for 90.
                    if (credits >= this.Config.UltraWinThreshold * bet)
                    {
                        TriggerAchievement(AchievementAction.EpicWin, null, AchievementProgress.Increment, 1, user);
                    }
                    else if (credits >= this.Config.MegaWinThreshold * bet)
                    {
                        TriggerAchievement(AchievementAction.MegaWin, null, AchievementProgress.Increment, 1, user);
                    }
                    else if (credits >= this.Config.BigWinThreshold * bet)
                    {
                        TriggerAchievement(AchievementAction.BigWin, null, AchievementProgress.Increment, 1, user);
                    }
                }

                // If they just completed an achievement, commit it here
                AchievementCompleteBuff completeBuff =
                    user.BuffManager.ActiveBuffs
                        .FirstOrDefault(b => b.GetType() == typeof (AchievementCompleteBuff)) as AchievementCompleteBuff;
                // A pending AchievementCompleteBuff writes its achievement's count to the progress
                // key and is then removed, so it is committed once.
                if (completeBuff != null && completeBuff.Achievement != null)
                {
                    string key = completeBuff.Achievement.GetResourceKey();
                    user.Resources[key] = new Resource
                    {
                        Name = key,
                        Count = completeBuff.Achievement.Count
                    };

                    user.BuffManager.ActiveBuffs.Remove(completeBuff);
                }

                List<Engine.Config.Achievement> completedAchievements = new List<Engine.Config.Achievement>();
                foreach (Engine.Config.Achievement achievement in acievements)
                {
                    // An achievement completes when it has no completion key yet and its progress
                    // has reached its Count; Complete(user) is called for each one.
                    if (!user.Resources.ContainsKey(achievement.GetCompletionKey()) &&
                        user.GetResource(achievement.GetResourceKey()).Count >= achievement.Count)
                    {
                        completedAchievements.Add(achievement);
                        achievement.Complete(user);
                    }
                }

                spinResult.CompletedAchievements = completedAchievements;
                if (completedAchievements.Count > 0)
                {
                    // Only the group of the first completed achievement is checked for group
                    // completion.
                    int groupId = completedAchievements[0].Group;
                    string groupCompleteKey = Engine.Config.Achievement.GetGroupCompletionKey(groupId);

                    // Get any non complete achievements within the group that was just completed
                    Engine.Config.Achievement[] groupAchievements =
                        GameConfig.Instance.GetActiveAchievements(user, groupId).ToArray();
                    // A group completes when no active achievements remain in it and it is not
                    // already marked; the mark is written before the reward, so the reward is
                    // granted once.
                    if (groupAchievements.Length == 0 && !user.Resources.ContainsKey(groupCompleteKey))
                    {
                        // This group is now complete and can be removed from the active list
                        user.UpdateResource(new Resource {Name = groupCompleteKey, Count = 1});


                        AchievementGroupReward groupReward =
                            GameConfig.Instance.AchievementGroupRewards.FirstOrDefault(r => r.Group == groupId);
                        if (groupReward != null)
                        {
                            switch (groupReward.Type)
                            {
                                case "BonusBuff":
                                    // BonusBuff goes through UpdateResource, adding to the
                                    // existing daily bonus credit buff, whereas TimeAdjustment
                                    // below replaces the time modifier outright.
                                    user.UpdateResource(new Resource
                                    {
                                        Name = "DailyBonusCreditBuff",
                                        Count = groupReward.Amount
                                    });
                                    break;

                                case "TimeAdjustment":
                                    user.Resources["DailyBonusTimeMod"] = new Resource
                                    {
                                        Name = "DailyBonusTimeMod",
                                        Count = groupReward.Amount
                                    };
                                    break;
                            }

                            // Any other reward type still reports the group reward here without
                            // changing resources.
                            spinResult.CompletedGroupAchievements = new List<AchievementGroupReward>()
                            {
                                groupReward
                            };
                        }
                    }
                }
            } // End if High Roller, Milestone Presentations and some more achievements

            if (managedMode)
            {
                // Runs after the winnings are applied so the credit check sees the post-spin
                // balance.
                PostSpinManagedWeightCheck(user);
            }

            return toReturn;
        }

        // At a specific position, spins the reels and determines a spin result
        public SpinResult CalculateResultsForPosition(int pos, User user, double luckFactor=1)
        {
            // pos combines all reels, and each reel takes the remainder by its stop count, with
            // reel 0 as the lowest digit. Stops are in weight units, so a symbol fills as many
            // stops as its weight. Example: reels of 10 and 20 stops with pos 57 give reel 0 stop
            // 7, then pos (57-7)/10 = 5 for reel 1.
            if (pos >= config.Layout.GetTotalStops(luckFactor))
                throw new Exception("Pos out of bounds");

            // Build a grid of the visible symbols
            MachineSymbols visibleSymbols = new MachineSymbols();
            for (int k = 0; k<config.Layout.Count; k++)
            {
                WeightedReelLayout reel = config.Layout[k];

                // Calculate total number of stops
                int totalWeight = 0;
                foreach (WeightedSymbol weightedSymbol in reel)
                {
                    totalWeight += weightedSymbol.GetWeight(luckFactor);
                }

                // Pick a stopping position
                int stoppingPos = pos % reel.GetTotalStops(luckFactor);
                pos -= stoppingPos;
                pos /= reel.GetTotalStops(luckFactor);

                // Grab whatever tiles should be visible
                ReelSymbols visibleReelSymbols = new ReelSymbols();
                for (int j = 0; j<config.VisibleSymbolsPerReel; j++)
                {
                    Symbol symbol = null;
                    // Maps a weight-unit index to a symbol by subtracting weights until the index
                    // goes negative. Example: weights 2, 3, 5 and index 4 give 4-2=2, then 2-3=-1,
                    // so the second symbol. No shift is applied and no buffs are added here.
                    int index = (stoppingPos + j) % totalWeight;
                    foreach (WeightedSymbol weightedSymbol in reel)
                    {
                        index -= weightedSymbol.GetWeight(luckFactor);
                        if (index < 0)
                        {
                            symbol = weightedSymbol.Symbol;
                            break;
                        }
                    }

                    if (symbol != null)
                    {
                        visibleReelSymbols.Add(symbol);
                    }
                    else
                    {
                        throw new Exception("Symbol not found!");
                    }
                }
                visibleSymbols.Add(visibleReelSymbols);
            }

            return CalculateResultsForLayout(visibleSymbols, user);
        }

        /// <summary>
        /// Scores a grid: sticky symbols are written into the grid, each payline is matched against
        /// the line payouts, then scatter payouts, anticipations and random resource grants are
        /// checked, and the winnings are sorted for display. The grid passed in is changed in
        /// place, so callers see the stuck symbols too.
        /// </summary>
        private SpinResult CalculateResultsForLayout(MachineSymbols visibleSymbols, User user)
        {
            SpinResult result = new SpinResult();
            // Gather all of the anticipation values
            List<int> anticipationReels = new List<int>();

            // Check for any payouts
            List<Buff> activeBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);
            foreach (Buff buff in activeBuffs) // transform symbols on the visible fields
            {
                if (buff is StickySymbolBuff)
                {
                    StickySymbolBuff stickySymbol = buff as StickySymbolBuff;
                    // X is the reel index and Y the row, matching visibleSymbols[reel][row].
                    visibleSymbols[stickySymbol.X][stickySymbol.Y] = stickySymbol.StuckSymbol;
                }
            }

            List<PaylineSymbols> lines = new List<PaylineSymbols>();
            // Gather the symbols on each masked line
            foreach (Payline payline in config.Paylines)
            {
                lines.Add(payline.GetMaskedLine(visibleSymbols));
            }

            // For Each symbol line, try to see if there's a payout for the line
            foreach (PaylineSymbols symbolLine in lines)
            {
                List<LinePayout> matches = new List<LinePayout>();

                foreach (Payout payout in config.Payouts)
                {
                    if (payout is LinePayout)
                    {
                        LinePayout linePayout = payout as LinePayout;
                        if (linePayout.LineMatches(symbolLine, config.DisableWildOnlyPayouts))
                        {
                            matches.Add(linePayout);
                        }
                    }
                }
                if (matches.Count > 0)
                {
                    // Of several matching line payouts, the highest Amount wins; on a tie the
                    // first in config.Payouts order is kept.
                    LinePayout pickedPayout = null;
                    foreach (LinePayout linePayout in matches)
                    {
                        if (pickedPayout == null || pickedPayout.Amount < linePayout.Amount)
                        {
                            pickedPayout = linePayout;
                        }
                    }

                    // The symbol multiplier is the largest on the line, not a product, with a
                    // floor of 1. Example: symbols with multipliers 2 and 3 give 3.
                    double multiplier = 1;
                    // calculate a multiplier for special symbols
                    foreach (SymbolWithPosition sym in symbolLine)
                    {
                        if (sym.Symbol.Multiplier > multiplier)
                            multiplier = sym.Symbol.Multiplier;
                    }
                    // A buff must target this machine name and bet resource, be a resource-inflow
                    // buff for the payout's reward type, and be a MultiplierBuff; matching buffs
                    // multiply together with the symbol multiplier. Example: symbol 3 and buff 2
                    // give 6.
                    foreach(Buff buff in user.BuffManager.ActiveBuffs)
                    {
                        if (buff.IsMachineSpecific() && buff.TargetMachine == config.Name)
                        {
                            if (buff.IsMachineTypeSpecific() && buff.TargetMachineType == config.BetResource)
                            {
                                if (buff is ResourceInflowBuff && pickedPayout.RewardType == 
                                    (buff as ResourceInflowBuff).TargetResource)
                                {
                                    if (buff is MultiplierBuff)
                                    {
                                        multiplier *= (buff as MultiplierBuff).ResourceMultiplier;
                                    }
                                }
                            }
                        }
                    }

                    bool replacedUpWithHigherWin = false;
                    // With "Longest" payouts, a new line for the same symbol replaces an earlier
                    // win with no more matches than it has when it overrules that line, and is
                    // dropped when an earlier, longer win overrules it. The loop stops at the
                    // first such case.
                    if (this.Config.PayoutType == "Longest")
                    {
                        WinningLine lineToDelete = null;
                        foreach (Winning win in result.Winnings)
                        {
                            if (win is WinningLine)
                            {
                                WinningLine winLine = win as WinningLine;
                                if (pickedPayout.Symbol == winLine.Payout.Symbol)
                                {
                                    if (pickedPayout.Count >= winLine.Payout.Count)
                                    {
                                        if (PaylineEx.Overrules(symbolLine, winLine.Symbols, pickedPayout.Symbol))
                                        {
                                            lineToDelete = winLine;
                                            break;
                                        }
                                    }
                                    else if (pickedPayout.Count < winLine.Payout.Count)
                                    {
                                        if (PaylineEx.Overrules(winLine.Symbols, symbolLine, pickedPayout.Symbol))
                                        {
                                            replacedUpWithHigherWin = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (lineToDelete != null)
                        {
                            result.Winnings.Remove(lineToDelete);
                        }
                    }

                    // A line is added unless a longer existing win already covers it.
                    if (!replacedUpWithHigherWin)
                    {
                        result.Winnings.Add(new WinningLine
                        {
                            Payline = symbolLine.Payline,
                            Symbols = symbolLine,
                            Payout = pickedPayout,
                            Multiplier = multiplier
                        });
                    }
                }

                // Check for anticipation
                foreach (Anticipation anticipation in Config.Anticipation)
                {
                    // Each line anticipation that fires adds its reel index; duplicates are
                    // removed when the final list is built.
                    if (anticipation is LineAnticipation)
                    {
                        int reelIndex;
                        List<Point2> symbolsToMark;
                        if (((LineAnticipation) (anticipation)).IsAnticipated(symbolLine, out reelIndex, out symbolsToMark))
                        {
                            anticipationReels.Add(reelIndex);
                        }
                    }
                }
            }

            foreach(Payout payout in config.Payouts)
            {
                if(payout is ScatterPayout)
                {
                    ScatterPayout scatterPayout = payout as ScatterPayout;
                    // A scatter payout adds one winning for the whole grid when it matches.
                    if (scatterPayout.ScatterMatches(visibleSymbols))
                    {
                        result.Winnings.Add(new WinningScatter
                        {
                            Payout = payout
                        });
                    }
                }
                else if (payout is IndependantScatterPayout)
                {
                    IndependantScatterPayout independantScatterPayout = payout as IndependantScatterPayout;
                    int reelIndex = 0;
                    foreach (ReelSymbols reel in visibleSymbols)
                    {
                        int symbolIndex = 0;
                        foreach (Symbol symbol in reel)
                        {
                            // An independent scatter adds one winning per matching cell with that
                            // cell's position. For Exp payouts with a DoubleExpBuff active, a
                            // second copy marked DoubleExpAdded doubles the experience.
                            if(independantScatterPayout.ScatterMatch(symbol))
                            {
                                result.Winnings.Add(new WinningIndependantScatter
                                {
                                    Payout = payout,
                                    Pos = new Point2(reelIndex,symbolIndex),
                                    DoubleExpAdded = false
                                });

                                // double the xp from any scatter bonuses if buff is active
                                if (payout.RewardType == "Exp" && user.BuffManager.ActiveBuffs.Find(b => b is DoubleExpBuff) != null)
                                {
                                    result.Winnings.Add(new WinningIndependantScatter
                                    {
                                        Payout = payout,
                                        Pos = new Point2(reelIndex, symbolIndex),
                                        DoubleExpAdded=true
                                    });
                                }
                            }
                            symbolIndex++;
                        }
                        reelIndex++;
                    }
                }
            }

            //Checking for super symbol anticipations
            List<SuperSymbolAnticipationResult> raisedSuperSymbols = new List<SuperSymbolAnticipationResult>();
            List<Point2> symbolsToMark1 = new List<Point2>();
            foreach (Anticipation anticipation in Config.Anticipation)
            {
                if (anticipation is ScatterAnticipation)
                {
                    List<int> reelIndices;
                    List<Point2> symbolsToMark;
                    if (((ScatterAnticipation)(anticipation)).IsAnticipated(visibleSymbols, config, out reelIndices, out symbolsToMark))
                    {
                        anticipationReels.AddRange(reelIndices);
                    }
                    // Marked symbols from every scatter anticipation are kept, even when that
                    // anticipation did not fire.
                    symbolsToMark1.AddRange(symbolsToMark);
                }
                else if (anticipation is SuperSymbolAnticipation)
                {

                    int reelIndex;
                    int size;

                    if (((SuperSymbolAnticipation)(anticipation)).IsAnticipated(visibleSymbols, activeBuffs, out reelIndex, out size))
                    {
                        raisedSuperSymbols.Add(new SuperSymbolAnticipationResult { Symbol = anticipation.Symbol, ReelIndex = reelIndex, Size = size });
                    }

                }
            }

            // Figure out the anticipations
            List<int> anticipationReels1 = new List<int>();
            // Removes duplicate reel indices while keeping the order in which they were first
            // seen.
            foreach (int i in anticipationReels)
            {
                if (!anticipationReels1.Contains(i))
                    anticipationReels1.Add(i);
            }
            AnticipationResults resultAnticipations = new AnticipationResults
            {
                Reels = anticipationReels1,
                Symbols = symbolsToMark1,
                SuperSymbols = raisedSuperSymbols
            };
            result.AnticipationResults = resultAnticipations;

            //Figuring out resource grants
            if (this.Config.ChanceOfResourceGrant != null)
            {
                // The first roll decides how many grants to give, and each grant is drawn from the
                // loot table. Each adds a ResourceGrant plus a plain Winning whose type has
                // "Granted" appended. Example: a roll count of 2 adds four entries.
                WeightedResource RGRoll = config.ChanceOfResourceGrant.PickRandom(Rand);
                for (int i = 0; i < RGRoll.Count; ++i)
                {
                    WeightedResource resource = config.ResourceGrantLootTable.PickRandom(Rand);
                    result.Winnings.Add(new ResourceGrant
                    {
                        Payout = new ResourceGrantPayout
                        {
                            Amount = resource.Count,
                            RewardType = resource.Name
                        }
                    });
                    result.Winnings.Add(new Winning()
                    {
                        Payout = new ResourceGrantPayout
                        {
                            Amount = resource.Count,
                            RewardType = resource.Name + "Granted"
                        }
                    });
                }
            }

            // Sort the payouts in the proper order
            result.Winnings.Sort(delegate(Winning a, Winning b)
            {
                // Sort order: the same reward type sorts by descending amount, Credits come before
                // all other types, and other types sort by ordinal name. Example: Credits 50, Exp
                // 20, Credits 100, Bonus 1 becomes Credits 100, Credits 50, Bonus 1, Exp 20.
                if (a.Payout.RewardType == b.Payout.RewardType)
                {
                    return -a.Payout.Amount.CompareTo(b.Payout.Amount);
                }
                else
                {
                    // Credit payouts always display above everything else
                    if (a.Payout.RewardType == "Credits")
                    {
                        return -1;
                    }
                    else if (b.Payout.RewardType == "Credits")
                    {
                        return 1;
                    }
                    else
                    {
                        return string.CompareOrdinal(a.Payout.RewardType, b.Payout.RewardType);
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// Updates the progress resource of each active achievement whose action and target match.
        /// An empty Target is treated as null so a null target matches it. Increment adds amount
        /// through UpdateResource, while Reset overwrites the value with amount.
        /// </summary>
        public void TriggerAchievement(AchievementAction action, string target, AchievementProgress progress, double amount, User user)
        {
            List<Engine.Config.Achievement> achievements = GameConfig.Instance.GetActiveAchievements(user);
            string achievementTarget = null;
            foreach (Engine.Config.Achievement achievement in achievements)
            {
                achievementTarget = string.IsNullOrEmpty(achievement.Target) ? null : achievement.Target;
                if (achievement.Action == action.ToString() && target == achievementTarget)
                {
                    if (progress == AchievementProgress.Increment)
                        user.UpdateResource(new Resource { Name = Engine.Config.Achievement.GetResourceKey(action, target), Count = amount });
                    else if (progress == AchievementProgress.Reset)
                    {
                        string key = Engine.Config.Achievement.GetResourceKey(action, target);
                        user.Resources[key] = new Resource { Name = key, Count = amount };
                    }
                }
            }
        }

        /// <summary>
        /// Down mode ends once credits fall to the lower band or below; the band counters are left
        /// as they are.
        /// </summary>
        public void PostSpinManagedWeightCheck(User user)
        {
            // Since we passed a lower band threshold, revert back to neutral mode
            // And since we're using weights that have a consistent average, we do not need
            // to reset any of our spin count thresholds
            if (user.ResultMode == SpinResultMode.Down
                && user.GetResource("Credits").Count <= user.Level.LowerBand)
            {
                user.ResultMode = SpinResultMode.Neutral;
            }
        }

        public bool IsBigWinType(ResultType type)
        {
            return type == ResultType.BigWin;
        }

        /// <summary>
        /// Chooses the result type for a managed spin. Threshold counters can force BigWin,
        /// Freespin3, Bonus or StandardWin and return at once; otherwise grace days or the credit
        /// bands set the result mode, a weighted roll in that mode picks a type, and the per-type
        /// counters are updated. The counters and mode are kept in the user's resources and
        /// ResultMode, so calls must stay in spin order.
        /// </summary>
        public ResultType GetManagedResultType(User user, bool ignoreManagedBands, bool ignoreThresholdCounters)
        {
            bool bonusEnabled =
                false;
            // Bonus counters are kept only when some payout rewards "Bonus".
            bonusEnabled = (config.Payouts.Find(p => p.RewardType == "Bonus") != null);

            if (!ignoreThresholdCounters)
            {
                // Each slot machine has it's own thresholds for number of spins to cap out bonus/fs/bigwins at
                // Trigger for these thresholds always put you back into neutral
                if (user.GetResource("SpinsSinceBigWin").Count > this.Config.ManagedBigWinThreshold)
                {
                    // A forced big win resets its own counter and halves the others. The checks
                    // run in the order big win, free spin, bonus, any win, and the first match
                    // returns before the per-spin increments below. Example: big-win threshold 200
                    // with a count of 201 forces BigWin and halves a free-spin count of 80 to 40.
                    user.GetResource("SpinsSinceBigWin").Count = 0;
                    user.GetResource("SpinsSinceFreeSpin").Count /= 2; // This supports our 3 result types

                    if (bonusEnabled)
                    {
                        user.GetResource("SpinsSinceBonus").Count /= 2; // Half size of collected count since this was a forced result
                    }

                    user.GetResource("SpinsSinceAnyWin").Count /= 2;

                    return ResultType.BigWin;
                }
                if (user.GetResource("SpinsSinceFreeSpin").Count > this.Config.ManagedFreeSpinThreshold)
                {
                    user.GetResource("SpinsSinceFreeSpin").Count = 0;
                    user.GetResource("SpinsSinceBigWin").Count /= 2;

                    if (bonusEnabled)
                    {
                        user.GetResource("SpinsSinceBonus").Count /= 2; // Half size of collected count since this was a forced result
                    }

                    user.GetResource("SpinsSinceAnyWin").Count /= 2;

                    return ResultType.Freespin3;
                }
                if (bonusEnabled && user.GetResource("SpinsSinceBonus").Count > this.Config.ManagedBonusThreshold)
                {
                    user.GetResource("SpinsSinceBonus").Count = 0;

                    user.GetResource("SpinsSinceBigWin").Count /= 2;
                    user.GetResource("SpinsSinceFreeSpin").Count /= 2;

                    user.GetResource("SpinsSinceAnyWin").Count /= 2;

                    return ResultType.Bonus;
                }
                // Even past the threshold, a standard win is forced only 40% of the time, which
                // spreads these forced wins out.
                if (user.GetResource("SpinsSinceAnyWin").Count > this.Config.ManagedAnyWinThreshold &&
                    Rand.NextDouble() < .4) // Was getting the same big/lower big win repeatedly. #dead game.
                {
                    user.GetResource("SpinsSinceAnyWin").Count = 0;
                    return ResultType.StandardWin;
                }
            }

            // Check for grace period
            if (user.GetResource("ManagedGraceDays").Count > 0)
            {
                // Top band and bottom band will never trigger
                // Give a neutral mode stream
                user.GetResource("SpinsSinceUpperBand").Count = 0;
                // During grace days both band counters stay at 0 and the mode is held at Neutral,
                // so the band logic below is skipped.
                user.GetResource("SpinsSinceLowerBand").Count = 0;
                user.ResultMode = SpinResultMode.Neutral;
            }
            // Adding jitter to bet/prize amount bands
            // If we're hanging out for longer than we want in either the upper or lower band,
            // switch out to a more sustainable neutral mode (since either state requires neutral mode to get in +EV)
            // Note the band we switch out of assumes we're in the right region because that is 
            // switched right after you spin via GetManagedResultType()
            else if (!ignoreManagedBands)
            {
                // Above UpperBand, the upper counter resets and Up falls back to Neutral; above
                // UpperBandOuter the mode goes to Down. Below it, the upper counter grows each
                // spin.
                if (user.GetResource("Credits").Count > user.Level.UpperBand)
                {
                    user.GetResource("SpinsSinceUpperBand").Count = 0;

                    if (user.ResultMode == SpinResultMode.Up)
                    {
                        user.ResultMode = SpinResultMode.Neutral;
                    }

                    if (user.GetResource("Credits").Count > user.Level.UpperBandOuter)
                    {
                        user.ResultMode = SpinResultMode.Down;
                    }
                }
                else
                {
                    user.GetResource("SpinsSinceUpperBand").Count++;
                }

                // At or below LowerBand, the lower counter resets and Down falls back to Neutral;
                // otherwise the lower counter grows.
                if (user.GetResource("Credits").Count <= user.Level.LowerBand)
                {
                    user.GetResource("SpinsSinceLowerBand").Count = 0;

                    if (user.ResultMode == SpinResultMode.Down)
                    {
                        user.ResultMode = SpinResultMode.Neutral;
                    }
                }
                else
                {
                    user.GetResource("SpinsSinceLowerBand").Count++;
                }


                // The lower-band counter is checked first, so when both counters exceed their
                // thresholds the mode becomes Down.
                if (user.GetResource("SpinsSinceLowerBand").Count >
                    GameConfig.Instance.ManagedGameConfig.ManagedLowerBandThreshold)
                {
                    user.ResultMode = SpinResultMode.Down;
                }
                else if (user.GetResource("SpinsSinceUpperBand").Count >
                         GameConfig.Instance.ManagedGameConfig.ManagedUpperBandThreshold)
                {
                    user.ResultMode = SpinResultMode.Up;
                }
            }
            // Pick the next result type using weighted outcomes
            float total = 0;
            // Sums the weights of the column for the current mode; any other mode adds 0.
            foreach (SpinResultWeights weights in this.Config.SpinResultWeights)
            {
                if (user.ResultMode == SpinResultMode.Down)
                {
                    total += weights.DownWeight;
                }
                else if (user.ResultMode == SpinResultMode.Neutral)
                {
                    total += weights.NeutralWeight;
                }
                else if (user.ResultMode == SpinResultMode.Up)
                {
                    total += weights.UpWeight;
                }
            }

            // Draws pick in [0, total) and subtracts each weight until pick falls inside one,
            // skipping zero weights. If nothing is chosen, index 0 is used. Example: weights 5, 0,
            // 3 with pick 6 reduce it to 1, skip the zero, and choose index 2.
            float pick = (float) Rand.NextDouble()*total;
            int outcomeIndex = 0;
            for (int i = 0; i < config.SpinResultWeights.Count; i++)
            {
                SpinResultWeights weights = config.SpinResultWeights[i];
                float weight = 0;
                if (user.ResultMode == SpinResultMode.Down)
                {
                    weight = weights.DownWeight;
                }
                else if (user.ResultMode == SpinResultMode.Neutral)
                {
                    weight = weights.NeutralWeight;
                }
                else if (user.ResultMode == SpinResultMode.Up)
                {
                    weight = weights.UpWeight;
                }
                if (weight != 0 && pick < weight)
                {
                    outcomeIndex = i;
                    break;
                }

                pick -= weight;
            }

            var pickedOutcome = config.SpinResultWeights[outcomeIndex];
            ResultType resultType = pickedOutcome.Type;
            // An empty bucket for the chosen type falls back to StandardWin.
            if (resultsCollection.Results[resultType].Count == 0)
            {
                // There's no results to pull form set to this situation, defaulting to 
                // a standard win which should aways be avaialble. Otherwise the game
                // could hang, and this would be quite undesireable.
                resultType = ResultType.StandardWin;
            }

            // The per-mode increment is added to the big-win, bonus and free-spin counters, while
            // the any-win counter always rises by 1. Example: an Up increment of 2 takes a big-win
            // count of 10 to 12.
            double updateValue = this.Config.ManagedDownIncrement;

            if (user.ResultMode == SpinResultMode.Up)
            {
                updateValue = this.Config.ManagedUpIncrement;
            }
            else if (user.ResultMode == SpinResultMode.Down)
            {
                updateValue = this.Config.ManagedDownIncrement;
            }
            else
            {
                updateValue = this.Config.ManagedNeutralIncrement;
            }

            user.GetResource("SpinsSinceAnyWin").Count++;
            user.GetResource("SpinsSinceBigWin").Count += updateValue;

            if (bonusEnabled)
            {
                user.GetResource("SpinsSinceBonus").Count += updateValue;
            }

            user.GetResource("SpinsSinceFreeSpin").Count += updateValue;

            // Update the resources count
            if(
                resultType != ResultType.UtterLoss && 
                resultType != ResultType.LossWAnticipatedBonus &&
                resultType != ResultType.LossWAnticipatedFreespin &&
                resultType != ResultType.LossWDiamonds &&
                resultType != ResultType.UtterLossWithWilds
            ) {
                // Any type outside the five loss types resets the any-win counter, and a big win,
                // bonus or 3-, 4- or 5-free-spin type also resets its own counter.
                user.GetResource("SpinsSinceAnyWin").Count = 0;
                if (IsBigWinType(resultType))
                {
                    user.GetResource("SpinsSinceBigWin").Count = 0;
                }
                if (bonusEnabled)
                {
                    if (resultType == ResultType.Bonus)
                    {
                        user.GetResource("SpinsSinceBonus").Count = 0;
                    }
                }
                if (resultType == ResultType.Freespin3 || resultType == ResultType.Freespin4 ||
                    resultType == ResultType.Freespin5)
                {
                    user.GetResource("SpinsSinceFreeSpin").Count = 0;
                }
            }

            return resultType;
        }
    }
}

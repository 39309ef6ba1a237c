/*
 * Keeps the list of buffs active on slot machines and creates, filters and removes them. Most
 * creation methods either roll an outcome with the instance's own Random or rebuild it from a
 * predetermined result's extra data. They append each new buff to ActiveBuffs and raise
 * OnBuffAdded for it in creation order, and most also return the buffs they made. Callers read the
 * live set through GetValidActiveBuffs, filtered by machine and machine type, and ClearBuffs uses
 * the same filter to remove buffs and raise OnBuffRemoved. Grid positions are reel index X and row
 * Y, found by scanning a MachineSymbols grid whose cell Type marks SyncHidden and SuperStack
 * slots.
 */
using System;
using System.Collections.Generic;
using Engine;

namespace Engine
{
    public class BuffManager
    {
        /// <summary>
        /// Raised synchronously, right after the buff has been appended to ActiveBuffs.
        /// ApplyDoubleExpBuff adds a buff without raising it.
        /// </summary>
        public event Action<Buff> OnBuffAdded;
        /// <summary>
        /// ClearBuffs raises this after the buff has left ActiveBuffs, but the free-spin multiplier
        /// rebuild raises it while the buff is still in the list.
        /// </summary>
        public event Action<Buff> OnBuffRemoved;
        /// <summary>
        /// Shared, mutable store of every buff, kept in insertion order; every Add and Remove in
        /// this class goes through it.
        /// </summary>
        public List<Buff> ActiveBuffs;
        /// <summary>
        /// One shared generator that only hands out seeds, so each manager gets its own Random with
        /// a different sequence.
        /// </summary>
        private static Random RandSeed = new Random();
        private Random Rand;
        public BuffManager()
        {
            // All rolls of this instance (multiplier, super stack, super symbol, sync hidden,
            // tease spacing) draw from this one Random, so their order of calls decides the
            // outcomes.
            Rand = new Random(RandSeed.Next());
            ActiveBuffs = new List<Buff>();
        }
        public void ClearBuffs(string machine, string machineType)
        {
            // The filtered result is a separate list, so removing from ActiveBuffs inside the loop
            // does not disturb the enumeration.
            var currentBuffs = GetValidActiveBuffs(machine, machineType);

            foreach (var buff in currentBuffs)
            {
                ActiveBuffs.Remove(buff);
                if (OnBuffRemoved != null)
                    OnBuffRemoved(buff);
            }
        }
        /// <summary>
        /// Returns a new list, leaving ActiveBuffs unchanged. A buff passes unless a target it is
        /// tied to differs: a buff tied to neither machine nor type always passes, and one tied to
        /// both must match both.
        /// </summary>
        public List<Buff> GetValidActiveBuffs(string machine, string machineType)
        {
            var validBuffs = new List<Buff>();

            foreach (var buff in ActiveBuffs)
            {
                bool include = true;

                // A machine-specific buff whose TargetMachine differs is dropped, even if its type
                // check below would pass.
                if (buff.IsMachineSpecific())
                {
                    if (buff.TargetMachine != machine)
                    {
                        include = false;
                    }
                }

                // Independent of the machine check, so a mismatch here also excludes the buff.
                if (buff.IsMachineTypeSpecific())
                {
                    if (buff.TargetMachineType != machineType)
                    {
                        include = false;
                    }
                }

                if (include)
                {
                    validBuffs.Add(buff);
                }
            }

            return validBuffs;
        }
        /// <summary>
        /// Replaces this machine's free-spin credit multiplier with a freshly rolled 2x, 3x or 4x,
        /// and hands back the picked label plus the two other labels.
        /// </summary>
        public void BuildBuffForMultiplierFreespins(string machineName, out string pickedValue, out List<string> nonPickedValues)
        {
            // Remove old ones...
            foreach (var buff in ActiveBuffs)
            {
                // The removal event fires here, while the buff is still in ActiveBuffs and the
                // list is being enumerated, so handlers must not add to or remove from
                // ActiveBuffs.
                if (buff is MultiplierBuff && (buff as MultiplierBuff).TargetMachine == machineName && (buff as MultiplierBuff).TargetMachineType == "FreeSpin")
                {
                    if (OnBuffRemoved != null)
                        OnBuffRemoved(buff);
                }
            }

            // Same predicate as the loop above, so exactly the buffs just reported are removed.
            ActiveBuffs.RemoveAll(b => b is MultiplierBuff && (b as MultiplierBuff).TargetMachine == machineName && (b as MultiplierBuff).TargetMachineType == "FreeSpin");

            // Build New...
            var rand = Rand;
            // Yields 0 to 99, so each integer step is one percent in the thresholds below.
            var randValue = rand.Next(100);

            // The multiplier set here is overwritten by whichever branch runs below.
            var multiplierBuff = new MultiplierBuff()
            {
                Active = true,
                ResourceMultiplier = 2D,
                TargetMachine = machineName,
                TargetMachineType = "FreeSpin",
                TargetResource = "Credits"
            };

            // Deciding 2x / 3x / 4x... 45% / 40% / 15%
            if (randValue < 45)
            {
                // randValue 0 to 44, forty-five values: 45 percent.
                multiplierBuff.ResourceMultiplier = 2D;
                pickedValue = "2x";
                nonPickedValues = new List<string>()
                    {
                        "3x",
                        "4x"
                    };
            }
            else if (randValue < 45 + 40)
            {
                // randValue 45 to 84, forty values: 40 percent.
                multiplierBuff.ResourceMultiplier = 3D;
                pickedValue = "3x";
                nonPickedValues = new List<string>()
                    {
                        "2x",
                        "4x"
                    };
            }
            else
            {
                // randValue 85 to 99, fifteen values: 15 percent.
                multiplierBuff.ResourceMultiplier = 4D;
                pickedValue = "4x";
                // The order here is 3x then 2x, unlike the ascending order in the other two
                // branches.
                nonPickedValues = new List<string>()
                    {
                        "3x",
                        "2x"
                    };
            }

            // Added only after the old free-spin multipliers for this machine are gone, so at most
            // one of them results from this method.
            ActiveBuffs.Add(multiplierBuff);

            if (OnBuffAdded != null)
                OnBuffAdded(multiplierBuff);
        }
        /// <summary>
        /// Covers every SyncHidden cell in the grid with one symbol named by the result, instead of
        /// rolling one as TryAddSyncHidden does. Returns an empty list when the grid has no
        /// SyncHidden cell.
        /// </summary>
        public List<Buff> TryAddPredeterminedSyncHidden(WeightedResultString result, MachineSymbols symbols, List<Symbol> allSymbols, string targetMachine, string targetMachineType)
        {
            var newBuffs = new List<Buff>();

            var coords = new List<Coordinates>();
            // symbols[i] is reel i and symbols[i][j] its row j, so X is the reel and Y the row;
            // reels of different lengths are scanned to their own Count.
            for (int i = 0; i < symbols.Count; i++)
            {
                for (int j = 0; j < symbols[i].Count; j++)
                {
                    if (symbols[i][j].Type == "SyncHidden")
                    {
                        coords.Add(new Coordinates() { X = i, Y = j });
                    }
                }
            }

            if (coords.Count > 0)
            {
                // ExtraData is expected to hold the Name of a symbol in allSymbols; Find takes the
                // first match.
                var forcedSymbolName = result.ExtraData;
                var trueSymbol = allSymbols.Find((s) => s.Name == forcedSymbolName);

                // Every SyncHidden cell gets the same symbol, so they reveal in sync.
                foreach (var coord in coords)
                {
                    var newBuff = new SyncHiddenSymbolBuff()
                    {
                        Active = true,
                        TargetMachine = targetMachine,
                        TargetMachineType = targetMachineType,
                        X = coord.X,
                        Y = coord.Y,
                        StuckSymbol = trueSymbol
                    };

                    newBuffs.Add(newBuff);
                    ActiveBuffs.Add(newBuff);

                    if (OnBuffAdded != null)
                    {
                        OnBuffAdded(newBuff);
                    }
                }
            }

            return newBuffs;
        }
        /// <summary>
        /// Predetermined version of TryAddSuperStacks: the per-reel symbol comes from integer
        /// choices stored in the result instead of a weighted roll.
        /// </summary>
        public List<Buff> TryAddPredeterminedSuperStacks(WeightedResultString result, MachineSymbols symbols, WeightedMachineLayout symbolWeights, string targetMachine, string targetMachineType)
        {
            var newBuffs = new List<Buff>();

            var coords = new List<Coordinates>();
            for (int i = 0; i < symbols.Count; i++)
            {
                for (int j = 0; j < symbols[i].Count; j++)
                {
                    if (symbols[i][j].Type == "SuperStack")
                    {
                        coords.Add(new Coordinates() { X = i, Y = j });
                    }
                }
            }

            // One entry per reel is read below, so the result must carry at least
            // symbolWeights.Count integers, each a valid index into that reel's weighted list.
            var symbolChoices = result.GetExtraIntData();
            for (int i = 0; i < symbolWeights.Count; i++)
            {
                // For example, a choice of 2 on reel 0 takes the third entry of symbolWeights[0].
                var chosenSymbol = symbolWeights[i][symbolChoices[i]].Symbol;

                // One visual buff per reel in symbolWeights, even for a reel without any
                // SuperStack cell; it carries only the reel and symbol, with no Active or target
                // fields set.
                var newBuff = new SuperStackVisualBuff()
                {
                    ReelIndex = i,
                    StackedSymbol = chosenSymbol
                };

                newBuffs.Add(newBuff);
                ActiveBuffs.Add(newBuff);

                if (OnBuffAdded != null)
                    OnBuffAdded(newBuff);

                // Every SuperStack cell on reel i gets the same symbol, so the whole stack shows
                // one symbol.
                foreach (var coord in coords)
                {
                    if (coord.X == i)
                    {
                        var superStackBuff = new SuperStackSymbolBuff()
                        {
                            Active = true,
                            TargetMachine = targetMachine,
                            TargetMachineType = targetMachineType,
                            X = coord.X,
                            Y = coord.Y,
                            StuckSymbol = chosenSymbol
                        };

                        newBuffs.Add(superStackBuff);
                        ActiveBuffs.Add(superStackBuff);

                        if (OnBuffAdded != null)
                            OnBuffAdded(superStackBuff);
                    }
                }
            }

            return newBuffs;
        }
        /// <summary>
        /// Rolls one symbol per reel from that reel's weights and applies it to the reel's
        /// SuperStack cells. Visual buffs come first per reel, then that reel's cell buffs.
        /// </summary>
        public List<Buff> TryAddSuperStacks(MachineSymbols symbols, WeightedMachineLayout symbolWeights, string targetMachine, string targetMachineType)
        {
            var newBuffs = new List<Buff>();

            var coords = new List<Coordinates>();
            for (int i = 0; i < symbols.Count; i++)
            {
                for (int j = 0; j < symbols[i].Count; j++)
                {
                    if (symbols[i][j].Type == "SuperStack")
                    {
                        coords.Add(new Coordinates() { X = i, Y = j });
                    }
                }
            }

            // Now for each reel pick a symbol and pass it into a new buff...
            for (int i = 0; i < symbolWeights.Count; i++)
            {
                // The weighted pick consumes this instance's Random once per reel, in reel order.
                var chosenSymbol = WeightedReelLayoutEx.PickSymbolFromWeightedList(symbolWeights[i], Rand);

                var newBuff = new SuperStackVisualBuff()
                {
                    ReelIndex = i,
                    StackedSymbol = chosenSymbol
                };

                newBuffs.Add(newBuff);
                ActiveBuffs.Add(newBuff);

                if (OnBuffAdded != null)
                    OnBuffAdded(newBuff);

                foreach (var coord in coords)
                {
                    if (coord.X == i)
                    {
                        var superStackBuff = new SuperStackSymbolBuff()
                        {
                            Active = true,
                            TargetMachine = targetMachine,
                            TargetMachineType = targetMachineType,
                            X = coord.X,
                            Y = coord.Y,
                            StuckSymbol = chosenSymbol
                        };

                        newBuffs.Add(superStackBuff);
                        ActiveBuffs.Add(superStackBuff);

                        if (OnBuffAdded != null)
                            OnBuffAdded(superStackBuff);
                    }
                }
            }

            return newBuffs;
        }
        /// <summary>
        /// For each super symbol definition, rolls a hit or a teased miss, picks a weighted start
        /// position that does not overlap super symbols placed earlier in this call, and picks a
        /// symbol for it. It then adds a visual buff with tease offsets, and for a hit adds replace
        /// buffs for each on-screen cell.
        /// </summary>
        public List<Buff> TryAddSuperSymbols(List<Symbol> symbols, List<SuperSymbol> superSymbols, string targetMachine, string targetMachineType, int reelHeight, int shortestReelLength)
        {
            var newBuffs = new List<Buff>();
            foreach (var ss in superSymbols)
            {
                // A size-3 block starts two rows above the picked stop, any other size one row
                // above, so the picked stop lands inside the block.
                var sizeOffset = ss.Size == 3 ? 2 : 1;

                var shouldActive = false;
                var shouldTeaseMiss = false;
                // Two separate draws: a tease is rolled only after the hit roll fails. With
                // HitRate 0.1 and TeasedMissRate 0.5 the tease chance is 0.9 times 0.5, or 0.45.
                if (Rand.NextDouble() <= ss.HitRate)
                {
                    shouldActive = true;
                }
                else if (Rand.NextDouble() <= ss.TeasedMissRate)
                {
                    shouldTeaseMiss = true;
                }

                if (shouldActive || shouldTeaseMiss)
                {
                    // Pick a reel/index to put this SuperSymbol down on...
                    var tries = 0;
                    // Total weight across all reels; the draw below picks a reel and a stop at
                    // once, so reels with more weight get the block more often.
                    var totalStops = ss.ReelWeights.GetStopsSum(0d);

                    var finalX = -999;
                    var finalY = -999;
                    // The sentinel -999 marks an unplaced block; tries rises only on a collision,
                    // and ten collisions give up on this definition.
                    while ((finalX == -999 || finalY == -999) && tries < 10)
                    {
                        // The upper bound is exclusive, so the draw runs 0 to totalStops minus
                        // one.
                        var totalStopsPicked = Rand.Next(0, totalStops);
                        var totalStopsRunning = 0;

                        var innerX = 0;
                        var innerY = 0;
                        for (innerX = 0; innerX < ss.ReelWeights.Count; innerX++)
                        {
                            // Check if we're in the right reel...
                            var reelWeights = ss.ReelWeights[innerX];

                            var totalReelStops = reelWeights.GetTotalStops(0);

                            var totalStopsRunningWas = totalStopsRunning;
                            totalStopsRunning += totalReelStops;

                            // Running totals map the global pick to a reel. With reel totals 10,
                            // 20 and 15 and a pick of 25, reel 0 ends at 10 and reel 1 ends at 30,
                            // so finalX is 1 and the in-reel pick is 25 minus 10, which is 15.
                            if (totalStopsPicked < totalStopsRunning)
                            {
                                // We're inside this reel...
                                finalX = innerX;

                                var totalReelStopsRunning = 0;
                                // Offset of the pick within the chosen reel, walked through
                                // BaseWeight entries the same way.
                                var totalReelStopsPicked = totalStopsPicked - totalStopsRunningWas;
                                for (innerY = 0; innerY < reelWeights.Count; innerY++)
                                {
                                    var stopWeight = reelWeights[innerY].BaseWeight;
                                    totalReelStopsRunning += stopWeight;

                                    // The stop index is shifted up by sizeOffset. For example,
                                    // stop 5 with size 3 gives finalY 3, and stop 0 gives a
                                    // negative Y, which the replace loop below trims.
                                    if (totalReelStopsPicked < totalReelStopsRunning)
                                    {
                                        // We've found our yPosition!!!
                                        finalY = innerY - sizeOffset;
                                        break;
                                    }
                                }
                                break;
                            }
                        }

                        // Check that this SuperSymbol doesn't collide with any other...
                        foreach (var buff in newBuffs)
                        {
                            // Only super symbol visual buffs made earlier in this same call are
                            // checked; buffs already in ActiveBuffs from earlier calls are not.
                            var buffBase = buff;
                            if (!(buffBase is SuperSymbolVisualBuff))
                                continue;

                            var visBuff = buffBase as SuperSymbolVisualBuff;
                            // On a hit, both coordinates are reset so the while loop draws again.
                            var collision = SuperSymbol.CollidesWith(ss.Size, finalX, finalY, visBuff.Size, visBuff.X, visBuff.Y);
                            if (collision)
                            {
                                finalX = -999;
                                finalY = -999;
                                tries++;
                                break;
                            }
                        }
                    }

                    // After ten collisions this definition is logged and skipped, and the next
                    // definition proceeds.
                    if (finalX == -999 || finalY == -999)
                    {
                        Engine.Logger.Log("Skipping super symbol placement due to repeated collision!!!");
                        continue;
                    }

                    // The shown symbol is drawn separately from SymbolWeights of the chosen reel,
                    // independent of the stop used for placement.
                    Symbol trueSymbol = null;

                    var reelWeightsForSelected = ss.SymbolWeights[finalX];
                    var totalStopsForSelected = reelWeightsForSelected.GetTotalStops(0D);
                    // Same cumulative walk as the placement: the first entry whose running
                    // BaseWeight sum exceeds the pick is taken.
                    var totalStopsPickedForSelected = Rand.Next(0, totalStopsForSelected);
                    var totalStopsRunningForSelected = 0;
                    for (int i = 0; i < reelWeightsForSelected.Count; i++)
                    {
                        var stopWeight = reelWeightsForSelected[i].BaseWeight;
                        totalStopsRunningForSelected += stopWeight;

                        if (totalStopsPickedForSelected < totalStopsRunningForSelected)
                        {
                            // Got the stop...
                            trueSymbol = reelWeightsForSelected[i].Symbol;
                            break;
                        }
                    }

                    Symbol viewSymbol = null;

                    // The visual symbol is the one whose Name equals the super name derived from
                    // the true symbol; the first match wins.
                    for (int i = 0; i < symbols.Count; i++)
                    {
                        if (symbols[i].Name == ss.GetSuperNameFor(trueSymbol.Name))
                        {
                            viewSymbol = symbols[i];
                            break;
                        }
                    }

                    // A missing view symbol aborts the whole call with an exception, leaving the
                    // buffs already added in this call in ActiveBuffs.
                    if (viewSymbol == null)
                    {
                        throw new Exception("No matching View Symbol defined as " + ss.GetSuperNameFor(trueSymbol.Name) + " for " + trueSymbol.Name + "!");
                    }

                    var teaseOffets = new List<int>();

                    var teaseY = 0;
                    // Tease offsets are added while the accumulated height plus this block and two
                    // screens of rows still fits in the shortest reel. With size 3, reelHeight 3
                    // and shortestReelLength 20, offsets keep coming while teaseY is below 11.
                    while (teaseY + ss.Size + reelHeight * 2 < shortestReelLength)
                    {
                        // Try to add a tease offset...
                        var newOffset = Rand.Next(ss.TeaseMinSpacing, ss.TeaseMaxSpacing + 1);

                        // A candidate spacing is rejected if the tease block at teaseY plus the
                        // spacing overlaps any tease block of an earlier visual buff from this
                        // call.
                        var shouldAdd = true;
                        foreach (var buff in newBuffs)
                        {
                            var buffBase = buff;
                            if (!(buffBase is SuperSymbolVisualBuff))
                                continue;

                            var visBuff = buffBase as SuperSymbolVisualBuff;

                            int offsetY = 0;
                            // Each earlier buff's tease blocks are rebuilt from its offsets: block
                            // k starts at the sum of the earlier sizes and offsets plus its own
                            // offset.
                            foreach (var offset in visBuff.TeaseOffsets)
                            {
                                var collision = SuperSymbol.CollidesWith(ss.Size, finalX, teaseY + newOffset, visBuff.Size, visBuff.X, offsetY + offset);
                                if (collision)
                                {
                                    shouldAdd = false;
                                    break;
                                }
                                else
                                {
                                    // Advances past this tease block and its gap, so the next
                                    // offset is measured from the end of the block.
                                    offsetY += visBuff.Size + offset;
                                }
                            }
                        }

                        // Accepting moves teaseY past the new gap and block; rejecting only moves
                        // it one row, so the loop always advances and ends.
                        if (shouldAdd)
                        {
                            teaseOffets.Add(newOffset);
                            teaseY += ss.Size + newOffset;
                        }
                        else
                        {
                            // The spacing drawn on a rejected attempt is discarded; the next
                            // iteration draws a new one.
                            teaseY++;
                        }
                    }

                    // OK We have valid startX/startY values...
                    var visualBuff = new SuperSymbolVisualBuff()
                    {
                        IsTeasedMiss = shouldTeaseMiss,
                        X = finalX,
                        Y = finalY,
                        Size = ss.Size,
                        SuperSymbol = viewSymbol,
                        TrueSymbol = trueSymbol,
                        TeaseOffsets = teaseOffets
                    };

                    // The visual buff is made for both hits and teased misses; IsTeasedMiss tells
                    // them apart.
                    newBuffs.Add(visualBuff);
                    ActiveBuffs.Add(visualBuff);

                    if (OnBuffAdded != null)
                        OnBuffAdded(visualBuff);

                    // Only a real hit changes symbols; a teased miss is visual only.
                    if (shouldActive)
                    {
                        // Big step one: Replace all the symbols with Symbol for this thing
                        for (int i = 0; i < ss.Size; i++)
                        {
                            // Each on-screen cell of the size-by-size block gets its own replace
                            // buff. Rows above 0 or at reelHeight and beyond are skipped, so a
                            // block at Y = -1 with size 3 yields only rows 0 and 1.
                            for (int j = 0; j < ss.Size; j++)
                            {
                                // Bounds checks!
                                if (finalY + j < 0 || finalY + j >= reelHeight)
                                    continue;

                                // X = finalX + i is not bounds checked, so a block may reach into
                                // reels to the right of finalX.
                                var swapBuff = new SuperSymbolReplaceBuff()
                                {
                                    Active = true,
                                    TargetMachine = targetMachine,
                                    TargetMachineType = targetMachineType,
                                    X = finalX + i,
                                    Y = finalY + j,
                                    StuckSymbol = trueSymbol
                                };

                                newBuffs.Add(swapBuff);
                                ActiveBuffs.Add(swapBuff);

                                if (OnBuffAdded != null)
                                    OnBuffAdded(swapBuff);
                            }
                        }
                    }
                }
            }

            return newBuffs;
        }
        /// <summary>
        /// Rebuilds super symbols from the result's secondary data instead of rolling them, then
        /// derives tease offsets and replace buffs as TryAddSuperSymbols does. Null or empty data
        /// returns an empty list.
        /// </summary>
        public List<Buff> TryAddPredeterminedSuperSymbols(WeightedResultString result, List<Symbol> symbols, List<SuperSymbol> superSymbols, string targetMachine, string targetMachineType, int reelHeight, int shortestReelLength)
        {
            var newBuffs = new List<Buff>();

            var extraDataString = result.GetExtraSecondaryData();
            if (string.IsNullOrEmpty(extraDataString))
                return newBuffs;

            // Entries are separated by backslashes, and each entry becomes one super symbol.
            var ssStrings = extraDataString.Split('\\');

            foreach (var ssString in ssStrings)
            {
                // Each entry has exactly five fields: view symbol name, size, start X, start Y and
                // teased flag. Any other count throws for the whole call.
                var splitData = ssString.Split('|');
                if (splitData.Length != 5)
                    throw new Exception("Invalid secondary data found on result: " + result.ResultString);

                var serialized_symbolName = splitData[0];
                // The view symbol name must split into exactly three parts on underscores; the
                // middle part is the true symbol name. For example, an entry "P_Q_R|3|1|-1|0"
                // gives view symbol P_Q_R, true symbol Q, size 3, X 1, Y -1, not teased.
                var symbolDataParse = serialized_symbolName.Split('_');
                if (symbolDataParse.Length != 3)
                    throw new Exception("Invalid symbolName format for: " + serialized_symbolName);

                var serialized_otherSymbolName = symbolDataParse[1];

                var serialized_size = splitData[1];
                var serialized_startX = splitData[2];
                var serialized_startY = splitData[3];
                var serialized_isTeased = splitData[4];

                // int.Parse throws on non-numeric fields, aborting after earlier entries have
                // already been added.
                var size = int.Parse(serialized_size);
                var startX = int.Parse(serialized_startX);
                var startY = int.Parse(serialized_startY);
                // Only the value 1 means teased; any other number is a real hit.
                var isTeased = int.Parse(serialized_isTeased) == 1;

                var viewSymbol = symbols.Find((s) => s.Name == serialized_symbolName);
                var trueSymbol = symbols.Find((s) => s.Name == serialized_otherSymbolName);

                if (viewSymbol == null || trueSymbol == null)
                {
                    throw new Exception("Couldn't find symbol(s) matching: " + serialized_symbolName + " / " + serialized_otherSymbolName);
                }

                // The first definition with the same size supplies the tease spacing; the position
                // itself comes from the data, with no collision check.
                var superSymbol = superSymbols.Find((ss) => ss.Size == size);

                var teaseOffets = new List<int>();
                var teaseY = 0;
                // Same tease layout rule as in TryAddSuperSymbols; the offsets are still drawn
                // from this instance's Random, so they are not predetermined.
                while (teaseY + superSymbol.Size + reelHeight * 2 < shortestReelLength)
                {
                    // Try to add a tease offset...
                    var newOffset = Rand.Next(superSymbol.TeaseMinSpacing, superSymbol.TeaseMaxSpacing + 1);

                    var shouldAdd = true;
                    foreach (var buff in newBuffs)
                    {
                        var buffBase = buff;
                        if (!(buffBase is SuperSymbolVisualBuff))
                            continue;

                        var visBuff = buffBase as SuperSymbolVisualBuff;

                        int offsetY = 0;
                        foreach (var offset in visBuff.TeaseOffsets)
                        {
                            var collision = SuperSymbol.CollidesWith(superSymbol.Size, startX, teaseY + newOffset, visBuff.Size, visBuff.X, offsetY + offset);
                            if (collision)
                            {
                                shouldAdd = false;
                                break;
                            }
                            else
                            {
                                offsetY += visBuff.Size + offset;
                            }
                        }
                    }

                    if (shouldAdd)
                    {
                        teaseOffets.Add(newOffset);
                        teaseY += superSymbol.Size + newOffset;
                    }
                    else
                    {
                        teaseY++;
                    }
                }

                // OK We have valid startX/startY values...
                var visualBuff = new SuperSymbolVisualBuff()
                {
                    IsTeasedMiss = isTeased,
                    X = startX,
                    Y = startY,
                    Size = size,
                    SuperSymbol = viewSymbol,
                    TrueSymbol = trueSymbol,
                    TeaseOffsets = teaseOffets
                };

                // Added before this entry's replace buffs, so later entries check their tease
                // blocks against it.
                newBuffs.Add(visualBuff);
                ActiveBuffs.Add(visualBuff);

                if (OnBuffAdded != null)
                    OnBuffAdded(visualBuff);

                // A non-teased entry is a hit, so its on-screen cells are replaced; rows outside 0
                // to reelHeight minus one are skipped.
                if (!isTeased)
                {
                    // Big step one: Replace all the symbols with Symbol for this thing
                    for (int i = 0; i < size; i++)
                    {
                        for (int j = 0; j < size; j++)
                        {
                            // Bounds checks!
                            if (startY + j < 0 || startY + j >= reelHeight)
                                continue;

                            var swapBuff = new SuperSymbolReplaceBuff()
                            {
                                Active = true,
                                TargetMachine = targetMachine,
                                TargetMachineType = targetMachineType,
                                X = startX + i,
                                Y = startY + j,
                                StuckSymbol = trueSymbol
                            };

                            newBuffs.Add(swapBuff);
                            ActiveBuffs.Add(swapBuff);

                            if (OnBuffAdded != null)
                                OnBuffAdded(swapBuff);
                        }
                    }
                }
            }

            return newBuffs;
        }
        /// <summary>
        /// Rolls one symbol by SyncHiddenWeight and puts it on every SyncHidden cell of the grid.
        /// Nothing is rolled or added when the grid has none.
        /// </summary>
        public List<Buff> TryAddSyncHidden(MachineSymbols symbols, List<Symbol> allSymbols, string targetMachine, string targetMachineType)
        {
            var newBuffs = new List<Buff>();

            var coords = new List<Coordinates>();
            for (int i = 0; i < symbols.Count; i++)
            {
                for (int j = 0; j < symbols[i].Count; j++)
                {
                    if (symbols[i][j].Type == "SyncHidden")
                    {
                        coords.Add(new Coordinates() { X = i, Y = j });
                    }
                }
            }

            if (coords.Count > 0)
            {
                // Only symbols with a positive SyncHiddenWeight can be chosen; at least one must
                // exist once any SyncHidden cell is present, since index 0 is read below.
                var hiddenSymbols = new List<Symbol>();
                foreach (var s in allSymbols)
                {
                    if (s.SyncHiddenWeight > 0D)
                    {
                        hiddenSymbols.Add(s);
                    }
                }

                double totalWeights = 0;
                foreach (var s in hiddenSymbols)
                {
                    totalWeights += s.SyncHiddenWeight;
                }

                // Roulette pick. With weights 1 and 3, total 4, and a pick of 2.5: 2.5 is not
                // below 1, so 1 is subtracted and 1.5 is below 3, giving index 1.
                var pickPoint = Rand.NextDouble() * totalWeights;
                var chosenIndex = 0;
                for (int i = 0; i < hiddenSymbols.Count; i++)
                {
                    if (pickPoint < hiddenSymbols[i].SyncHiddenWeight)
                    {
                        chosenIndex = i;
                        break;
                    }
                    else
                    {
                        pickPoint -= hiddenSymbols[i].SyncHiddenWeight;
                    }
                }

                // If the walk never breaks, index 0 stays chosen.
                var chosenSymbol = hiddenSymbols[chosenIndex];

                // All cells share the chosen symbol, matching the predetermined variant.
                foreach (var coord in coords)
                {
                    var newBuff = new SyncHiddenSymbolBuff()
                    {
                        Active = true,
                        TargetMachine = targetMachine,
                        TargetMachineType = targetMachineType,
                        X = coord.X,
                        Y = coord.Y,
                        StuckSymbol = chosenSymbol
                    };

                    newBuffs.Add(newBuff);
                    ActiveBuffs.Add(newBuff);

                    if (OnBuffAdded != null)
                    {
                        OnBuffAdded(newBuff);
                    }
                }
            }

            return newBuffs;
        }
        /// <summary>
        /// Makes a whole reel sticky for a wild symbol: every row from 0 to rows minus one in reel
        /// x gets a melting sticky buff lasting spins turns, unless a StickySymbolBuff already
        /// holds that cell. A non-wild symbol yields an empty list.
        /// </summary>
        public List<Buff> TryAddMeltingStickyWild(int x, int y, Symbol symbol, int spins, string targetMachine, string targetMachineType, int rows)
        {
            var newBuffs = new List<Buff>();

            if (symbol.IsWild())
            {
                // just do entire reel
                for (int newY = 0; newY < rows; newY++)
                {
                    // Existing sticky buffs are matched by cell only, whatever their machine or
                    // type targets.
                    var existingBuff = ActiveBuffs.Find((b) => b is StickySymbolBuff &&
                        (b as StickySymbolBuff).X == x && (b as StickySymbolBuff).Y == newY);

                    if (existingBuff == null)
                    {
                        // TurnsRemaining and TotalTurns both start at spins.
                        var newBuff = new MeltingStickySymbolBuff()
                        {
                            Active = true,
                            TargetMachine = targetMachine,
                            TargetMachineType = targetMachineType,
                            X = x,
                            Y = newY,
                            StuckSymbol = symbol,
                            TurnsRemaining = spins,
                            TotalTurns = spins
                        };

                        newBuffs.Add(newBuff);
                        ActiveBuffs.Add(newBuff);

                        if (OnBuffAdded != null)
                            OnBuffAdded(newBuff);
                    }
                }
            }

            return newBuffs;
        }
        /// <summary>
        /// Adds one sticky buff at cell x, y for a wild symbol when no StickySymbolBuff already
        /// holds that cell; otherwise returns an empty list.
        /// </summary>
        public List<Buff> TryAddStickyWild(int x, int y, Symbol symbol, string targetMachine, string targetMachineType)
        {
            var newBuffs = new List<Buff>();

            if (symbol.IsWild())
            {
                // The existing-buff check ignores machine and type targets, so a sticky buff for
                // another machine at the same cell also blocks this one.
                var existingBuff = ActiveBuffs.Find((b) => b is StickySymbolBuff &&
                    (b as StickySymbolBuff).X == x && (b as StickySymbolBuff).Y == y);

                if (existingBuff == null)
                {
                    var newBuff = new StickySymbolBuff()
                    {
                        Active = true,
                        TargetMachine = targetMachine,
                        TargetMachineType = targetMachineType,
                        X = x,
                        Y = y,
                        StuckSymbol = symbol
                    };

                    newBuffs.Add(newBuff);
                    ActiveBuffs.Add(newBuff);

                    if (OnBuffAdded != null)
                        OnBuffAdded(newBuff);
                }
            }

            return newBuffs;
        }
        /// <summary>
        /// Keeps at most one DoubleExpBuff in the list; repeated calls do nothing. No event is
        /// raised.
        /// </summary>
        public void ApplyDoubleExpBuff()
        {
            var buff = ActiveBuffs.Find(b => b is DoubleExpBuff);
            if (buff == null)
            {
                ActiveBuffs.Add(new DoubleExpBuff());
            }
        }
        /// <summary>
        /// Removes every DoubleExpBuff without raising OnBuffRemoved.
        /// </summary>
        public void ClearDoubleExpBuff()
        {
            ActiveBuffs.RemoveAll(b => b is DoubleExpBuff);
        }
    }
}

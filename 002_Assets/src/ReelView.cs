/*
 * Drives one slot-machine reel. A fractional ReelPosition is wrapped into the symbol strip, and
 * each assignment lays out pooled SymbolView objects, taking new ones from SymbolViewPool and
 * releasing those that leave the window. A spin is a HOTween tween on ReelPosition. CompleteSpinAt
 * kills that tween, measures a landing zone that grows to take in connected symbols, and writes
 * swaps so the stop's symbols appear where the reel will settle. It then tweens to that spot,
 * bounces, and raises OnSpinCompleted. Swaps (keyed by target strip index) and StickySwaps (keyed
 * by source index) are read whenever a view is created, so they must be recorded before the rows
 * scroll into range.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;

/// <summary>
/// Besides the regular strip views there is a second layer of sticky views, addressed by visible
/// row rather than strip index, drawn in front of the reel.
/// </summary>
public class ReelView : MonoBehaviour
{
    public GameObject SymbolPrefab;
    public bool DebugOutput;
    public Vector2 Size;

    /// <summary>
    /// Rate for the speed-based spin and stop tweens, in ReelPosition units per second.
    /// ChangeReelSpeeds overwrites it, and CompleteSpinAt reuses the latest value for its stop
    /// tween.
    /// </summary>
    public float SpinSpeed = 20;

    private AudioClip StopSound;
    /// <summary>
    /// The running spin tween, replaced by ChangeReelSpeeds and killed and nulled by
    /// CompleteSpinAt.
    /// </summary>
    private IHOTweenComponent CurrentTween;


    /// <summary>
    /// Background sprite names. InitSymbol picks one at random for each view it prepares; an empty
    /// list gives views no background.
    /// </summary>
    public List<string> SymbolBG;

    public tk2dSpriteCollectionData ArtSet;

    public event EventHandler OnReelTouched, OnSpinCompleted, OnSpinStarted;
    /// <summary>
    /// Pending visual substitutions keyed by Target strip index. A Source of -1 means the entry
    /// carries its own SymbolOverride and part counts instead of copying another strip index.
    /// </summary>
    List<SwappedIndex> Swaps = new List<SwappedIndex>();
    /// <summary>
    /// Per-strip-index overrides that beat Swaps when a view is created. StartSpin's sequence
    /// clears them once the reel has moved one screen.
    /// </summary>
    List<StickySwappedIndex> StickySwaps = new List<StickySwappedIndex>();

    public GameObject StickyEffect;

    public SwapAnimationDoober SwapAnimationDoober;

    public bool AvoidEdgeWilds;
    public GameObject SyncHiddenPrefab;

    public string MachineName;

    /// <summary>
    /// This reel's column, compared against the X range of super-symbol and super-stack buffs.
    /// </summary>
    public int ReelIndex;
    public SlotConfig SlotConfig;

    /// <summary>
    /// Set by StartSpin. CompleteSpinAt uses it to flip signs and offsets for upward spins.
    /// </summary>
    bool CurrentlySpinningDownward;
    List<SymbolView> symbolViews;
    List<SymbolView> stickySymbolViews;

    /// <summary>
    /// The collider spans the reel area, which grows right and down from the local origin. With
    /// Size (2,6) the centre is (1,-3,-0.1) and the size is (2,6,0).
    /// </summary>
    void Start()
    {
        StopSound = Resources.Load("Audio/Reel_Stop") as AudioClip;
        var item = GetComponent<tk2dUIItem>();
        item.OnClick += ReelTouched;
        var collider = GetComponent<BoxCollider>();
        collider.center = new Vector3(Size.x/2, (Size.y/2)*-1, -0.1f);
        collider.size = new Vector3(Size.x, Size.y, 0);
    }

    /// <summary>
    /// Backing value, kept in [0, symbols.Count) by the setter; it is the strip index shown at the
    /// top visible row.
    /// </summary>
    float reelPosition;
    public float ReelPosition
    {
        get { return reelPosition; }
        set
        {
            if (DebugOutput) Debug.Log(value + " Frame Time: " + Time.frameCount);
            // Wraps both ways. With 20 symbols, 22.25 becomes 2.25, and -3.5 stays -3.5 after %
            // and then becomes 16.5 in the loop.
            value = value % symbols.Count;
            while (value < 0)
                value += symbols.Count;
            reelPosition = value;
            if (DebugOutput)
            {
                Debug.Log(reelPosition);
                Debug.Log("---");
            }

            int indexBelow = Convert.ToInt32(Math.Floor(value));
            int indexAbove = indexBelow - 1;
            if (indexAbove < 0)
            {
                indexAbove += symbols.Count;
            }
            float symbolOffset = value - indexBelow;

            // Builds the view set for the new position before the loop below places them, so views
            // for rows just scrolled in exist.
            EnsureExistanceOfVisibleSymbols();
            foreach (var symbol in symbolViews)
            {
                // NOTE that the above top symbol should always be a full piece
                float indexDistanceFromCenter = symbol.CurrentReelIndex - ReelPosition;
                // Views whose index wrapped past the strip end are pulled back a full strip. With
                // 20 symbols, position 0.5 and 3 visible rows, view 19 is past 4.5, so its
                // distance becomes 19-0.5-20 = -1.5, putting it above the top row.
                if (symbol.CurrentReelIndex > ReelPosition + VisibleSymbols + 1)
                {
                    indexDistanceFromCenter -= symbols.Count;
                }
                // The opposite wrap. At position 19.5, view 0 is below 17.5, so its distance
                // becomes 0 - 19.5 + 20 = 0.5, which places it under view 19.
                if (symbol.CurrentReelIndex < ReelPosition - 2) // we need an extra symbol above (one extra symbol spinning past edge) and no extra below because it will parallax to the regular one (the subpiece)
                {
                    indexDistanceFromCenter += symbols.Count;
                }

                // Each row is Size.y/VisibleSymbols tall and rows run downward. With Size.y 6, 3
                // rows and distance 0.5, localY is -1.
                float localY = -Size.y/VisibleSymbols*indexDistanceFromCenter;
                symbol.transform.localPosition = new Vector3(0, localY, -0.01f);
                symbol.CalculateClipping();
            }
        }
    }

    /// <summary>
    /// Keeps a window of VisibleSymbols+2 strip indices, starting one above floor(ReelPosition).
    /// With 20 symbols, position 0.5 and 3 rows, the window is 19,0,1,2,3. Views outside the window
    /// go back to the pool. Missing indices get fresh views, decorated from Swaps, StickySwaps and
    /// ResourceGrantSymbols.
    /// </summary>
    public void EnsureExistanceOfVisibleSymbols()
    {
        int indexAbove = Convert.ToInt32(Math.Floor(ReelPosition)) - 1; // -1 so we grab an extra symbol for parallax transition
        if (indexAbove < 0)
        {
            indexAbove += symbols.Count;
        }
        string output = "Pos:"+ReelPosition+" Expected symbols: ";
        List<int> expectedSymbols = new List<int>();
        for (int i = indexAbove; i < indexAbove+VisibleSymbols+2; i++)
        {
            expectedSymbols.Add(i%symbols.Count);
            output += (i%symbols.Count) + ",";
        }
        if (DebugOutput)
            Debug.Log(output);

        // Views are collected first and removed afterwards, because removing from symbolViews
        // while enumerating it would throw.
        List<SymbolView> symbolsToRelease = new List<SymbolView>();
        // Release all non-visible Symbols first
        foreach (var symbol in symbolViews)
        {
            if (!expectedSymbols.Contains(symbol.CurrentReelIndex))
            {
                symbolsToRelease.Add(symbol);
            }
        }
        foreach (var symbol in symbolsToRelease)
        {
            if (DebugOutput)
                Debug.Log("Releasing: " + symbol.CurrentReelIndex);
            SymbolViewPool.Instance.ReleaseSymbolView(symbol);
            symbolViews.Remove(symbol);
        }


        // Find missing ones and add them
        foreach (var symbolIndex in expectedSymbols)
        {
            int index = symbolIndex;
            if (symbolViews.Find(s => s.CurrentReelIndex == index) != null)
            {
                continue;
            }
            // A new view starts from the strip symbol (through HideSymbolIfNecessary). Its swapped
            // symbol is then set by priority: a sticky override first, then a pending swap,
            // otherwise only a resource icon.
            SymbolView symbolView = SymbolViewPool.Instance.GetSymbolView(SymbolPrefab.GetComponent<SymbolView>());
            symbolView.ArtSet = ArtSet;
            symbolView.CurrentReelIndex = index;
            symbolView.SetParts(symbols[index].SubPiecePosition, symbols[index].TotalPieces, 0);
            symbolView.Symbol = HideSymbolIfNecessary(Symbols[index].Symbol, index);

            var swap = Swaps.Find(s => s.Target == index);
            var stickyOverride = StickySwaps.Find(s => s.Source == index);
            InitSymbol(symbolView);
            if (stickyOverride != null)
            {
                symbolView.SwappedSymbol = stickyOverride.SwappedSymbol;
            }
            else if (swap != null)
            {
                // Override swap from SwapSymbol(Symbol, ...). Passing -1 makes
                // HideSymbolIfNecessary return the override unchanged.
                if (swap.Source < 0)
                {
                    symbolView.SetSwappedParts(swap.SubPartOverride, swap.TotalPartsOverride, swap.DimensionPartsOverride);
                    symbolView.SwappedSymbol = HideSymbolIfNecessary(swap.SymbolOverride, swap.Source);
                
                }
                else
                {
                    symbolView.SetSwappedParts(symbols[swap.Source].SubPiecePosition, symbols[swap.Source].TotalPieces, 0);
                    symbolView.SwappedSymbol = HideSymbolIfNecessary(symbols[swap.Source].Symbol, swap.Source);

                    // An icon is attached only when the resource list is long enough to reach the
                    // source index.
                    if (ResourceGrantSymbols != null && ResourceGrantSymbols.Count > swap.Source)
                    {
                        symbolView.ResourceGrantIcon = ResourceGrantSymbols[swap.Source];
                    }
                }
            }
            else if (ResourceGrantSymbols != null && ResourceGrantSymbols.Count > index)
            {
                symbolView.ResourceGrantIcon = ResourceGrantSymbols[index];
            }
            symbolViews.Add(symbolView);
            if (DebugOutput) Debug.Log("Adding: " + symbolView.CurrentReelIndex);
        }
    }

    /// <summary>
    /// A pos of -1 marks an explicit override, which is never replaced. HiddenWild is shown as a
    /// random Standard symbol from this strip, excluding the Exp, Freespin and BonusRound names,
    /// and is rolled again on every call. SuperStack shows the stacked symbol of this reel's active
    /// SuperStackVisualBuff, otherwise a random entry from SlotConfig.MechanicWeights[0].
    /// </summary>
    Symbol HideSymbolIfNecessary(Symbol symbol, int pos)
    {
        if (pos == -1)
        {
            return symbol;
        }
        switch (symbol.Type)
        {
            case "HiddenWild":
                var validSwaps = symbols.FindAll(s => s.Symbol.Type == "Standard" && s.Symbol.Name != "Exp" && s.Symbol.Name != "Freespin" && s.Symbol.Name != "BonusRound");
                return validSwaps[UnityEngine.Random.Range(0, validSwaps.Count)].Symbol;
            case "SuperStack":
                SuperStackVisualBuff buff = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b => b is SuperStackVisualBuff && (b as SuperStackVisualBuff).ReelIndex == ReelIndex) as SuperStackVisualBuff;
                if (buff != null)
                {
                    return buff.StackedSymbol;
                }
                else
                {
                    var randSymbol = SlotConfig.MechanicWeights[0][UnityEngine.Random.Range(0, SlotConfig.MechanicWeights[0].Count)].Symbol;
                    return randSymbol;
                }
            default:
                return symbol;
        }
    }

    /// <summary>
    /// Parents the view to the reel, resets rotation, picks a background and sizes it to one row.
    /// With Size (2,6) and 3 rows that is (2,2,0).
    /// </summary>
    public void InitSymbol(SymbolView view)
    {
        view.transform.parent = transform;
        view.transform.localRotation = Quaternion.identity;
        if (SymbolBG.Count > 0)
        {
            var index = UnityEngine.Random.Range(0, SymbolBG.Count);
            view.SymbolBGName = SymbolBG[index];
        }
        else
        {
            view.SymbolBGName = null;
        }
        view.ReelSize = Size;
        view.Size = new Vector3(Size.x, (Size.y/VisibleSymbols), 0);
    }

    /// <summary>
    /// Both tweens run at the SpinSpeed field. Moving downward lowers ReelPosition, which pushes
    /// views further down the screen.
    /// </summary>
    public void StartSpin(float speed, bool downward = true)
    {
        CurrentlySpinningDownward = downward;
        Completed = false;
        var seq = new Sequence();
        if (downward)
        {
            // First leg moves exactly one screen (VisibleSymbols rows), so the callback after it
            // runs once the rows visible at the start have scrolled away.
            seq.Append(HOTween.To(this, SpinSpeed, new TweenParms().Prop("ReelPosition", -VisibleSymbols, true).SpeedBased().Ease(EaseType.Linear))); 
            seq.AppendCallback(()=> 
            {
                UnityEngine.Debug.Log("CLEARING SWAPS");
                StickySwaps.Clear();
            });
            // Infinite loops over a very large relative distance keep the reel moving until the
            // tween is killed. The setter wraps the value into the strip, so the magnitude never
            // shows.
            seq.Append(HOTween.To(this, SpinSpeed, new TweenParms().Prop("ReelPosition", -10000000.0, true).SpeedBased().Loops(-1).Ease(EaseType.Linear))); 
        }
        else
        {
            seq.Append(HOTween.To(this, -SpinSpeed, new TweenParms().Prop("ReelPosition", VisibleSymbols, true).SpeedBased().Ease(EaseType.Linear))); 
            seq.AppendCallback(()=> 
            {
                UnityEngine.Debug.Log("CLEARING SWAPS");
                StickySwaps.Clear();
            });
            seq.Append(HOTween.To(this, -SpinSpeed, new TweenParms().Prop("ReelPosition", 10000000.0, true).SpeedBased().Loops(-1).Ease(EaseType.Linear)));
        }
        seq.Play();
        CurrentTween = seq;
    }

    /// <summary>
    /// Does nothing once CompleteSpinAt has run. Otherwise the whole sequence is swapped for one
    /// endless tween in the current direction, which also drops the sequence's pending StickySwaps
    /// clear if it has not fired yet.
    /// </summary>
    public void ChangeReelSpeeds(float speed)
    {
        if (Completed)
        {
            return;
        }
        SpinSpeed = speed;
        if (CurrentTween != null)
        {
            CurrentTween.Kill();
        }
        CurrentTween = HOTween.To(this, speed, new TweenParms().Prop("ReelPosition", CurrentlySpinningDownward? -10000.0: 10000.0, true).SpeedBased().Loops(-1).Ease(EaseType.Linear));
    }

    /// <summary>
    /// Marks every live view and forgets all swaps, so views created later show their own strip
    /// symbols.
    /// </summary>
    public void ClearSwappedSymbols()
    {
        foreach (var symbol in symbolViews)
        {
            symbol.MarkSwappedSymbolForClear();
        }
        Swaps.Clear();
    }

    public void ClearNonVisibleSwappedSymbols()
    {
        // The visible rows start at the rounded position. With 20 symbols, position 4.6 and 3 rows
        // they are 5, 6 and 7. Swaps aimed anywhere else are dropped and their views reset to no
        // swapped symbol.
        int indexAbove = Convert.ToInt32(Math.Round(reelPosition));
        List<int> visibleSymbols = new List<int>();
        for (int i = 0; i < VisibleSymbols; i++)
        {
            visibleSymbols.Add((indexAbove+i)%symbols.Count);
        }

        List<SwappedIndex> removals = new List<SwappedIndex>();
        foreach (var swap in Swaps)
        {
            if (visibleSymbols.Contains(swap.Target))
            {
                continue;
            }

            var symbol = symbolViews.Find(s => s.CurrentReelIndex == swap.Target);
            if (symbol != null)
            {
                symbol.SetSwappedParts(0, 0, 0);
                symbol.SwappedSymbol = null;
            }

            removals.Add(swap);
        }

        // Removal happens after the loop, since Swaps is being enumerated above.
        foreach (var removal in removals)
        {
            Swaps.Remove(removal);
        }
    }

    /// <summary>
    /// Both indices are wrapped into the strip. The swap is stored so views created later pick it
    /// up, and an existing view for the target updates at once.
    /// </summary>
    public void SwapSymbol(int source, int swapTarget)
    {
        source = PosAt(source);
        swapTarget = PosAt(swapTarget);

        var swap = new SwappedIndex
        {
            Source = source,
            Target = swapTarget
        };
        Swaps.Add(swap);
        SymbolView symbolView = symbolViews.Find(s => s.CurrentReelIndex == swapTarget);
        if (symbolView != null)
        {
            symbolView.SetSwappedParts(symbols[source].SubPiecePosition, symbols[source].TotalPieces, 0);
            symbolView.SwappedSymbol = HideSymbolIfNecessary(symbols[source].Symbol, source);
		    if (ResourceGrantSymbols != null && ResourceGrantSymbols.Count > swap.Source)
		    {
                symbolView.ResourceGrantIcon = ResourceGrantSymbols[swap.Source];
		    }
        }
    }
    
    public void SwapSymbol(Symbol replace, int swapTarget, int subPartOverride = 0, int totalPartsOverride = 0, int dimensionPartsOverride = 0)
    {
        // Adding the count handles targets down to -count; the check below catches anything lower.
        // With 20 symbols, -3 gives 17, and -25 gives -5 and then 15.
        swapTarget = ((swapTarget + symbols.Count)%symbols.Count);
        if (swapTarget < 0)
        {
            swapTarget += symbols.Count;
        }
        var swap = new SwappedIndex
        {
            Source = -1,
            Target = swapTarget,
            SymbolOverride = replace,
            SubPartOverride = subPartOverride,
            TotalPartsOverride = totalPartsOverride,
            DimensionPartsOverride = dimensionPartsOverride,
        };
        Swaps.Add(swap);
        SymbolView symbolView = symbolViews.Find(s => s.CurrentReelIndex == swapTarget);
        if (symbolView != null)
        {
            symbolView.SetSwappedParts(subPartOverride, totalPartsOverride, dimensionPartsOverride);
            symbolView.SwappedSymbol = HideSymbolIfNecessary(replace, -1);
        }
    }

    /// <summary>
    /// pos is a strip index and pos - target is its row relative to the stop. A non-missed
    /// SuperSymbolVisualBuff whose square covers this column and that row replaces the strip
    /// symbol. With X 1, Y 0 and Size 2, reel 2 and row 1 are inside the square.
    /// </summary>
    public Symbol SymbolAtPos(int pos, int target)
    {
        var teaseBuff = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b =>
        { 
            if (!(b is SuperSymbolVisualBuff))
            {
                return false;
            }
            var superSymbolBuff = b as SuperSymbolVisualBuff;
            return !superSymbolBuff.IsTeasedMiss && superSymbolBuff.X <= ReelIndex && superSymbolBuff.X + superSymbolBuff.Size > ReelIndex && superSymbolBuff.Y <= pos - target && superSymbolBuff.Y + superSymbolBuff.Size > pos - target;
        }) as SuperSymbolVisualBuff;
        return teaseBuff != null ? teaseBuff.SuperSymbol : symbols[PosAt(pos)].Symbol;
    }

    /// <summary>
    /// Set when a stop begins and cleared by StartSpin. It blocks repeated stops and late speed
    /// changes.
    /// </summary>
    bool Completed = false;
    /// <summary>
    /// position is the strip index to land on the top visible row. The spin is killed, every swap
    /// cleared, and a landing zone sized over connected symbols is rewritten with swaps. The reel
    /// then tweens to that zone, plays a sound, bounces half a row and raises OnSpinCompleted.
    /// </summary>
    public void CompleteSpinAt(int position, bool immediate, List<int> anticipationSymbols, SyncReelStopData syncData)
    {
        if (Completed)
        {
            return;
        }
        Completed = true;

        if (CurrentTween != null)
        {
            CurrentTween.Pause();
            CurrentTween.Kill();
        }
        CurrentTween = null;

        float initReelPosition;
        int directionMultipler;
        if (CurrentlySpinningDownward)
        {
            // One screen past the current whole index in the travel direction. Moving downward
            // from 12.7 with 3 rows gives 9.
            initReelPosition = (float)Math.Floor(reelPosition) - VisibleSymbols;
            directionMultipler = 1;
        }
        else
        {
            initReelPosition = (float)Math.Floor(reelPosition) + VisibleSymbols;
            directionMultipler = -1;
        }

        AudioClip sound = StopSound;
        ClearSwappedSymbols();
        // Calculate swap zone
        bool clear = false;
        int swapZoneUpwardSearch = 0;
        // If the stop's top symbol is connected, count how many connected strip symbols continue
        // above it. If position-1 and position-2 are connected and position-3 is not, the extent
        // is 2.
        if (SymbolAtPos(position, position).ConnectedSymbol)
        {
            while (!clear)
            {
                if (SymbolAtPos(position-swapZoneUpwardSearch-1, position).ConnectedSymbol) // now check symbol above
                {
                    swapZoneUpwardSearch++;
                }
                else
                {
                    clear = true;
                }
            }
        }

        clear = false;
        int swapZoneDownwardSearch = 0;
        // The same count below the stop's bottom row, starting from position+VisibleSymbols.
        if (SymbolAtPos(position+VisibleSymbols-1, position).ConnectedSymbol)
        {
            while (!clear)
            {
                if (SymbolAtPos(position+VisibleSymbols+swapZoneDownwardSearch, position).ConnectedSymbol) // now check symbol below
                {
                    swapZoneDownwardSearch++;
                }
                else
                {
                    clear = true;
                }
            }
        }

        // For upward spins the two extents trade places, so the offset arithmetic below can use
        // them as it does for downward travel.
        if (!CurrentlySpinningDownward)
        {
            int temp = swapZoneDownwardSearch;
            swapZoneDownwardSearch = swapZoneUpwardSearch;
            swapZoneUpwardSearch = temp;
        }

        // Number of rows that get swaps: the stop plus both connected extents. Extents 2 and 1
        // with 3 rows give 6.
        int swapInformationOffset = swapZoneDownwardSearch + swapZoneUpwardSearch + VisibleSymbols;
        bool done = false;
        int swapEntranceOffset = 0;
        int swapEntranceCount = 0;
        // Moves the zone where swaps are written one row at a time until neither end of it splits
        // a pair of connected symbols on the strip currently on screen. After five attempts it
        // gives up and uses offset 0.
        while (!done)
        {
            swapEntranceCount++;
            if (swapEntranceCount > 5)
            {
                UnityEngine.Debug.LogError("BAILING DUE TO SEARCHING TOO FAR");
                swapEntranceOffset = 0;
                break;
            }
            if (SymbolAtPos(Convert.ToInt32(Math.Floor(reelPosition) - swapEntranceOffset * directionMultipler), position).ConnectedSymbol &&
                SymbolAtPos(Convert.ToInt32(Math.Floor(reelPosition) - swapEntranceOffset * directionMultipler - 1),
                    position).ConnectedSymbol)
            {
                swapEntranceOffset++;
            } else
            {
                if (
                    SymbolAtPos(
                        Convert.ToInt32(Math.Floor(reelPosition) - (swapInformationOffset + swapEntranceOffset) * directionMultipler), position).ConnectedSymbol
                    &&
                    SymbolAtPos(
                        Convert.ToInt32(Math.Floor(reelPosition) - (swapInformationOffset + swapEntranceOffset) * directionMultipler - 1),
                        position).ConnectedSymbol)
				{
                    swapEntranceOffset++;
                }
				else
				{
                    done = true;
                }
            }
        }

        // The first reel to stop with a given syncData records its extents and landing offset.
        // Later reels copy them, so reels that share the object land with the same layout.
        if (syncData != null)
        {
            if (!syncData.DataIsSet)
            {
                syncData.UpwardsSearch = swapZoneUpwardSearch;
                syncData.DownwardSearch = swapZoneDownwardSearch;
                syncData.LandingZoneOffset = swapEntranceOffset;
                syncData.DataIsSet = true;
            }
            else
            {
                swapZoneUpwardSearch = syncData.UpwardsSearch;
                swapZoneDownwardSearch = syncData.DownwardSearch;
                swapEntranceOffset = syncData.LandingZoneOffset;
            }
        }

        // Recomputed because the extents may have just been replaced from syncData.
        swapInformationOffset = swapZoneDownwardSearch + swapZoneUpwardSearch + VisibleSymbols;

        bool foundHitSound = false;
        // Row i counts from the top of the upward extent, so i - swapZoneUpwardSearch is the
        // stop-relative row used for super-symbol coverage.
        for (int i = 0; i < swapInformationOffset; i++)
        {
            var teaseBuff = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b =>  
            {
                if (!(b is SuperSymbolVisualBuff))
                {
                    return false;
                }
                var superSymbolBuff = (SuperSymbolVisualBuff) b;
                return !superSymbolBuff.IsTeasedMiss && superSymbolBuff.X <= ReelIndex && superSymbolBuff.X + superSymbolBuff.Size > ReelIndex && superSymbolBuff.Y <= i - swapZoneUpwardSearch && superSymbolBuff.Y + superSymbolBuff.Size > i - swapZoneUpwardSearch;
            }) as SuperSymbolVisualBuff;
            if (teaseBuff != null)
            {
                // Part number is column-in-square times Size plus row-in-square plus one. With
                // Size 2, X 1, reel 2, Y 0 and row 1 that is 2+1+1 = 4 of 4 parts.
                SwapSymbol(teaseBuff.SuperSymbol, PosAt(Convert.ToInt32(Math.Floor(ReelPosition)) - swapEntranceOffset - swapInformationOffset + i), (ReelIndex - teaseBuff.X)*teaseBuff.Size + ((i - swapZoneUpwardSearch) - teaseBuff.Y) + 1, teaseBuff.Size * teaseBuff.Size, teaseBuff.Size);
            }
            else if (!CurrentlySpinningDownward)
            {
                SwapSymbol(position - swapZoneDownwardSearch + swapZoneUpwardSearch + i, ((int)reelPosition) - swapZoneDownwardSearch + swapEntranceOffset + swapInformationOffset + i);
            }
            else
            {
                // Downward example: reelPosition 12.7, stop 5, no extents, entrance 0 and 3 rows.
                // Sources 5, 6 and 7 are written onto targets 9, 10 and 11. The stop tween below
                // changes the position by 9 - 12.7 - 0 = -3.7 and ends at 9, so the stop shows on
                // screen.
                SwapSymbol(position - (swapZoneUpwardSearch * directionMultipler) + i, ((int)reelPosition) - ((swapEntranceOffset + swapInformationOffset) * directionMultipler) + i);
            }
            // The hit sound comes from the first row inside the stop window whose sound name loads
            // to a clip. A SuperStack row uses its buff's stacked symbol.
            if (i >= swapZoneUpwardSearch && i < VisibleSymbols + swapZoneUpwardSearch)
            {
                if (!foundHitSound)
                {
                    string hitSound = string.Empty;
                    var symbol = symbols[PosAt(position - swapZoneUpwardSearch * directionMultipler + i)].Symbol;
                    if (symbol.Name == "SuperStack")
                    {
                        var buff = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b => b is SuperStackVisualBuff && ((SuperStackVisualBuff)b).ReelIndex == ReelIndex) as SuperStackVisualBuff;
                        if (buff != null)
                        {
                            hitSound = buff.StackedSymbol.HitSound;
                        }
                    }
					else
					{
                        hitSound = symbols[PosAt(position - swapZoneUpwardSearch * directionMultipler + i)].Symbol.HitSound;
                    }
                    if (!string.IsNullOrEmpty(hitSound))
                    {
                        // The latest loader's bundle is tried first, then the machine's Resources
                        // folder.
                        if (SlotLoader.LatestLoader != null && SlotLoader.LatestLoader.Bundle.Contains(hitSound))
                        {
                            sound = SlotLoader.LatestLoader.Bundle.LoadAsset(hitSound) as AudioClip;
                        }
                        else
                        {
                            // Falls back to the shared Audio folder when the machine folder has no
                            // such clip.
                            sound = Resources.Load(MachineName + "Audio/" + hitSound) as AudioClip ??
                                    Resources.Load("Audio/" + hitSound) as AudioClip;
                        }
                        if (sound != null)
                        {
                            foundHitSound = true;
                        }
                    }
                }
            }
        }

        // Shifts the landing spot by the downward extent and entrance offset so the swapped rows
        // meet the visible window. With a downward extent of 1 in the earlier example, the reel
        // lands at 8 and rows 8 to 10 show 5 to 7.
        int topOffset = swapZoneDownwardSearch + swapEntranceOffset;
        HOTween.To(this, SpinSpeed * directionMultipler, new TweenParms().Prop("ReelPosition", initReelPosition - reelPosition - (topOffset*directionMultipler), true).SpeedBased().OnComplete(() =>
        {
            // The found hit sound is used only when anticipation symbols are present; otherwise
            // the plain stop sound plays.
            SlotsAudioManager.Instance.Play(anticipationSymbols.Count > 0 ? sound : StopSound, .5f);
            DisplayAnticipatingSymbols(position, anticipationSymbols);

            // Half a row back and then forward again: a 0.4 s bounce with no net change, after
            // which SpinComplete fires.
            HOTween.To(this, 0.2f, new TweenParms().Prop("ReelPosition", -0.5f, true).Ease(EaseType.EaseOutQuad).OnComplete(() =>
            {
                HOTween.To(this, 0.2f, new TweenParms().Prop("ReelPosition", 0.5f, true).Ease(EaseType.EaseInQuad).OnComplete(SpinComplete));
            }));
        }));
    }

    public void ReelTouched()
    {    
        if (OnReelTouched != null)
            OnReelTouched(this, EventArgs.Empty);
    }

    public void SpinComplete()
    {    
        if (OnSpinCompleted != null)
            OnSpinCompleted(this, EventArgs.Empty);   
    }
    
    List<WeightedSymbol> symbols;
    /// <summary>
    /// Assigning a strip starts both view lists afresh, builds the window and lays it out at
    /// position 0. VisibleSymbols and Size should already be set.
    /// </summary>
    public List<WeightedSymbol> Symbols
    {
        get { return symbols; }
        set
        {
            symbols = value;
            symbolViews = new List<SymbolView>();
            stickySymbolViews = new List<SymbolView>();
            EnsureExistanceOfVisibleSymbols();
            ReelPosition = 0;
        }
    }

    /// <summary>
    /// Indexed like the strip: entry i is the icon for strip index i. Shorter lists leave later
    /// indices without icons.
    /// </summary>
    public List<Resource> ResourceGrantSymbols { get; set; }
    /// <summary>
    /// Removes the list and every icon already placed on live views.
    /// </summary>
    public void ClearResourceGrantSymbols()
	{
        ResourceGrantSymbols = null;
        foreach (var symbol in symbolViews)
        {
            if (symbol.ResourceGrantIcon != null)
            {
                symbol.ResourceGrantIcon = null;
            }
        } 
	}

    /// <summary>
    /// For each SuperSymbolVisualBuff covering this column, teased misses included, writes square
    /// blocks into the strip above the window. Blocks start two screens above the rounded position
    /// and step further up by Size plus each tease offset. With position 10, 3 rows and Size 2, the
    /// first block is rows 4-5, parts 1-2 of 4; an offset of 1 moves the next start to 1. Negative
    /// starts are wrapped by SwapSymbol.
    /// </summary>
    public void UpdateTeaseSwapSymbols()
	{
        var teaseBuffs = UserManager.Instance.User.BuffManager.ActiveBuffs.FindAll(b => 
        {
            if (!(b is SuperSymbolVisualBuff))
            {
                return false;
            }
            SuperSymbolVisualBuff buff = (SuperSymbolVisualBuff) b;
            return buff.X <= ReelIndex && buff.X + buff.Size > ReelIndex;
        });
        foreach (var buff in teaseBuffs)
        {
            var superSymbolBuff = buff as SuperSymbolVisualBuff;
            if (superSymbolBuff != null)
            {
                int i = (int)Math.Round(ReelPosition) - VisibleSymbols*2;
                foreach (var teaseOffset in superSymbolBuff.TeaseOffsets)
                {
                    for (int j = 0; j < superSymbolBuff.Size; j++)
                    {
                        SwapSymbol(superSymbolBuff.SuperSymbol, i + j, (ReelIndex - superSymbolBuff.X)*superSymbolBuff.Size + j + 1, superSymbolBuff.Size * superSymbolBuff.Size, superSymbolBuff.Size);
                    }
                    i -= superSymbolBuff.Size + teaseOffset;
                    i = ((i + symbols.Count) % symbols.Count);
                }
            }
        }
	}

    /// <summary>
    /// Wraps any integer into [0, count). With 20 symbols, 45 gives 5 and -21 gives 19.
    /// </summary>
    public int PosAt(int i)
    {
        if (i < 0) return Modulo(i, symbols.Count);
        return i % symbols.Count;
    }

    private static int Modulo(int x, int m)
    {
        // C# % keeps the dividend's sign (-21 % 20 is -1), so negatives are shifted up by m.
        int r = x % m;
        return r < 0 ? r + m : r;
    }

    /// <summary>
    /// i is a visible row from the top. A sticky view on that row wins over the regular view at
    /// strip index round(position)+i. With 20 symbols, position 19.6 and row 1, the strip index is
    /// 41 % 20 = 1. Returns null when neither view exists.
    /// </summary>
    public SymbolView GetSymbolAtRelative(int i)
    {
        var target = ((int)Math.Round(reelPosition) + symbols.Count + i) % symbols.Count;
        var regularView = symbolViews.Find(s => s.CurrentReelIndex == target);
        var stickyView = stickySymbolViews.Find(s => s.CurrentStickyPos == i);
        return stickyView != null? stickyView : regularView;
    }

    /// <summary>
    /// A null mask dims every visible row. Otherwise a masked row whose swapped symbol animates as
    /// "reel" lights every row showing that same Symbol instance. When no such symbol is found,
    /// rows with a null SwappedSymbol compare equal to null and are also shown as matches.
    /// </summary>
    public void FocusSymbolsInMask(List<bool> mask, tk2dSpriteAnimation animationLibrary, FocusLevel focusLevel, int offset = 0)
    {
        if (mask == null)
        {
            for (int i = 0; i < VisibleSymbols; i++)
            {
                var symbol = GetSymbolAtRelative(i);
                if (symbol != null)
                {
                    symbol.ShowNotMatch();
                }
            }
        }
        else
        {
            Symbol matchedSpecialSymbol = null;
            for (int i = 0; i < mask.Count; i++)
            {
                SymbolView symbol = GetSymbolAtRelative(i);
                if (symbol != null && symbol.SwappedSymbol != null && mask[i] && symbol.SwappedSymbol.MatchAnimationType == "reel")
                {
                    matchedSpecialSymbol = symbol.SwappedSymbol;
                }
            }

            for (int i = 0; i < mask.Count; i++)
            {
                SymbolView symbol = GetSymbolAtRelative(i);
                if (symbol != null)
                {
                    if (mask[i] || matchedSpecialSymbol == symbol.SwappedSymbol)
                    {
                        symbol.ShowMatch(animationLibrary, focusLevel, offset);
                    }
                    else
                    {
                        symbol.ShowNotMatch();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares by the swapped symbol's name; each visible row is expected to have a view.
    /// </summary>
    public void FocusSymbolsOfName(string symbolName, FocusLevel focusLevel)
    {
        for (int i = 0; i < VisibleSymbols; i++)
        {
            SymbolView symbol = GetSymbolAtRelative(i);
            if (symbol.SwappedSymbol != null && symbol.SwappedSymbol.Name == symbolName)
			{
                symbol.ShowMatch(null, focusLevel, 0);
            }
            else
            {
                symbol.ShowNotMatch();
            }
        }
    }

    public void DimEverything()
    {
        for (int i = 0; i < VisibleSymbols; i++)
        {
            var symbol = GetSymbolAtRelative(i);
            symbol.ShowNotMatch(false);
        }
    }

    /// <summary>
    /// Matches the exact name or any name containing "Super_" plus that name, so super-symbol parts
    /// animate together with plain ones.
    /// </summary>
    public void BonusAnimateSymbols(Symbol symbol, tk2dSpriteAnimation animationLibrary)
    {
        for (int i = 0; i < VisibleSymbols; i++)
        {
            var s = GetSymbolAtRelative(i);
            if (s.SwappedSymbol != null && (s.SwappedSymbol.Name == symbol.Name || s.SwappedSymbol.Name.Contains("Super_" + symbol.Name)))
            {
                s.DisplaySymbolEffect(s.SwappedSymbol.MatchAnimation, 1f);
            }
            else
            {
                s.ShowNotMatch(false);
            }
        }
    }

    /// <summary>
    /// antSymbols are row offsets from stopPos. Each is turned into a strip index, matched against
    /// a swap's Source, and the view at that swap's Target plays the anticipation effect. In the
    /// example above, offset 2 from stop 5 finds source 7 and animates the view at 11.
    /// </summary>
    public void DisplayAnticipatingSymbols(int stopPos, List<int> antSymbols)
    {
        foreach (var symbol in antSymbols)
        {
            var reelIndex = stopPos + symbol;
            reelIndex %= symbols.Count;
            var swap = Swaps.Find(s => s.Source == reelIndex);
            if (swap == null)
            {
                continue;
            }
            int target = swap.Target;
            var symbolView = symbolViews.Find(s => s.CurrentReelIndex == target);
            if (symbolView == null)
            {
                continue;
            }

            symbolView.AnticipationAnimate();
        }
    }

    /// <summary>
    /// Covers both layers, since sticky views are not in symbolViews.
    /// </summary>
    public void StopAllSymbolAnimations()
    {
        foreach (var symbol in symbolViews)
            symbol.StopSymbolEffect("something");
        foreach (var symbol in stickySymbolViews)
            symbol.StopSymbolEffect("something");
    }

    public void WipeStickySymbols()
    {
        foreach (var symbol in stickySymbolViews)
        {
            SymbolViewPool.Instance.ReleaseSymbolView(symbol);
        }
        stickySymbolViews.Clear();
        StickySwaps.Clear();
        // Assigning the position to itself reruns the setter, which rebuilds and repositions the
        // regular views.
        ReelPosition = ReelPosition;
    }

    /// <summary>
    /// The parameter hides the symbols field, so inside this method symbols is the buff list. Rows
    /// missing from it are released at the end. A row whose sticky view is missing or shows another
    /// symbol gets a new view in front of the reel, with the regular view below it hidden until the
    /// landing animation ends.
    /// </summary>
    public void StickySymbols(List<StickySymbolBuff> symbols, float delay)
    {
        // first clear sticky symbols not in here
        List<SymbolView> symbolViewsToDelete = new List<SymbolView>();
        foreach (var currentSticky in stickySymbolViews)
        {
            if (symbols.Find(s => s.Y == currentSticky.CurrentStickyPos) == null)
            {
                symbolViewsToDelete.Add(currentSticky);
            }
        }

        foreach (var buff in symbols)
        {
            var symbol = stickySymbolViews.Find(s => s.CurrentStickyPos == buff.Y);
            if (symbol == null || symbol.Symbol != buff.StuckSymbol)
            {
                if (symbol != null)
                {
                    SymbolViewPool.Instance.ReleaseSymbolView(symbol);
                    // Removing the old sticky view first lets GetSymbolAtRelative return the
                    // regular reel view under this row rather than the sticky one.
                    stickySymbolViews.Remove(symbol);
                }
                var overlappingView = GetSymbolAtRelative(buff.Y);
                SymbolView symbolView = SymbolViewPool.Instance.GetSymbolView(SymbolPrefab.GetComponent<SymbolView>());
                symbolView.ArtSet = ArtSet;
                symbolView.CurrentStickyPos = buff.Y;
                symbolView.Symbol = buff.StuckSymbol;
                symbolView.SwappedSymbol = buff.StuckSymbol;
                InitSymbol(symbolView);
                stickySymbolViews.Add(symbolView);

                float indexDistanceFromCenter = buff.Y;
                float localY = -Size.y / VisibleSymbols * indexDistanceFromCenter;
                // z -0.22 is in front of the regular views, which sit at -0.01.
                symbolView.transform.localPosition = new Vector3(0, localY, -0.22f);
                symbolView.CalculateClipping();

                overlappingView.SymbolImage.SetActive(false);

                // A random 10-30 degree yaw wobble runs while the view lifts toward z -300 and
                // drops back to its row. The StickyEffect and impact sound fire on landing.
                HOTween.To(symbolView.transform, 0.4f, new TweenParms().Prop("localRotation", Quaternion.Euler(0,UnityEngine.Random.RandomRange(10f, 30f),0), true).Delay(delay).OnComplete(() =>
                {
                    HOTween.To(symbolView.transform, 0.55f - delay, new TweenParms().Prop("localRotation", Quaternion.identity));
                }));

                HOTween.To(symbolView.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, 0, -300), true).Delay(delay).Ease(EaseType.EaseOutQuad).OnComplete(() => 
                {
                    HOTween.To(symbolView.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0, localY, -0.22f)).Delay(0.25f-delay).Ease(EaseType.EaseInExpo).OnComplete(() =>
                    {
                        GameObject obj = (GameObject)GameObject.Instantiate(StickyEffect, symbolView.transform.position + new Vector3(symbolView.Size.x/2, -symbolView.Size.y/2, 0.2f), Quaternion.identity);
                        SlotsAudioManager.Instance.Play(((AudioClip) Resources.Load("Audio/StickyImpact")), 1);
                        overlappingView.SymbolImage.SetActive(true);
                    }));
                }));
            }
        }

        foreach(var view in symbolViewsToDelete)
        {
            SymbolViewPool.Instance.ReleaseSymbolView(view);
            stickySymbolViews.Remove(view);
        }
    }

    /// <summary>
    /// Buffs are read as MeltingStickySymbolBuff. entered is true at the end of a spin on the first
    /// turn after sticking (TurnsRemaining == TotalTurns - 1), and mid-spin on every other turn.
    /// meltingStates is indexed by TurnsRemaining. The spawn sound takes precedence over the flash
    /// sound.
    /// </summary>
    public void MeltingStickySymbols(List<StickySymbolBuff> symbols, float delay, List<Symbol> meltingStates, bool endOfSpin)
    {
        bool playFlash = false;
        bool newlyStuck = false;
        foreach (var buff in symbols)
        {
            var meltingBuff = buff as MeltingStickySymbolBuff;
            var entered = (endOfSpin && meltingBuff.TurnsRemaining == meltingBuff.TotalTurns - 1) ||
                     (!endOfSpin && meltingBuff.TurnsRemaining != meltingBuff.TotalTurns - 1);
            var existing = stickySymbolViews.Find(s => s.CurrentStickyPos == buff.Y);
            if (existing != null && existing.Symbol == buff.StuckSymbol)
            {
                // Last turn: the sticky view is destroyed, and the regular view under it takes the
                // final melting state. The StickySwap keeps that state on any view recreated for
                // that strip index until the next spin clears StickySwaps.
                if (endOfSpin && meltingBuff.TurnsRemaining == 0)
                {
                    stickySymbolViews.Remove(existing);
                    GameObject.Destroy(existing.gameObject);

                    SymbolView overlappingView = GetSymbolAtRelative(buff.Y);
                    StickySwappedIndex swap = new StickySwappedIndex();
                    swap.Source = overlappingView.CurrentReelIndex;
                    swap.SwappedSymbol = meltingStates[meltingBuff.TurnsRemaining];
                    StickySwaps.Add(swap);
                    overlappingView.Symbol = meltingStates[meltingBuff.TurnsRemaining];
                    overlappingView.SwappedSymbol = meltingStates[meltingBuff.TurnsRemaining];
                    // The melting art is split into VisibleSymbols parts and row Y shows part Y+1.
                    overlappingView.SwappedSubPart = buff.Y + 1;
                    overlappingView.SwappedTotalParts = VisibleSymbols;
                    overlappingView.CalculateClipping();
                }
                else if (entered)
                {
                    playFlash = true;
                    existing.FlashAction(() => 
                    {
                        existing.SwappedSymbol = meltingStates[meltingBuff.TurnsRemaining];
                        existing.SwappedSubPart = buff.Y + 1;
                        existing.SwappedTotalParts = VisibleSymbols;
                        existing.CalculateClipping();
                    });
                }
            }
            else if (endOfSpin)
            {
                if (existing != null)
                {
                    stickySymbolViews.Remove(existing);
                    GameObject.Destroy(existing.gameObject);
                }
                var overlappingView = GetSymbolAtRelative(buff.Y);
                SymbolView symbolView = SymbolViewPool.Instance.GetSymbolView(SymbolPrefab.GetComponent<SymbolView>());
                symbolView.ArtSet = ArtSet;
                symbolView.CurrentStickyPos = buff.Y;
                symbolView.Symbol = buff.StuckSymbol;
                symbolView.SwappedSymbol = buff.StuckSymbol;
                InitSymbol(symbolView);
                stickySymbolViews.Add(symbolView);

                float indexDistanceFromCenter = buff.Y;
                float localY = -Size.y / VisibleSymbols * indexDistanceFromCenter;
                symbolView.transform.localPosition = new Vector3(0, localY, -0.22f);
                symbolView.CalculateClipping();

                overlappingView.SymbolImage.SetActive(false);
                overlappingView.ShouldShowText = false;
                newlyStuck = true;
                symbolView.FlashAction(() => 
                {
                    symbolView.SwappedSymbol = meltingStates[meltingBuff.TurnsRemaining];
                    symbolView.SwappedSubPart = buff.Y + 1;
                    symbolView.SwappedTotalParts = VisibleSymbols;
                    symbolView.CalculateClipping();

                });
            }
        }
        if (newlyStuck)
        {
            SlotsAudioManager.Instance.PlaySound("MeltingWildSpawn", MachineName);
        }
        else if (playFlash)
        {
            SlotsAudioManager.Instance.PlaySound("MeltingWild", MachineName);
        }
    }
    
    /// <summary>
    /// For each buff, a SyncHiddenPrefab copy is placed 0.2 in front of the row's view. The stuck
    /// symbol is written straight into that regular view. A StickySwap for its strip index keeps it
    /// if the view is recreated.
    /// </summary>
    public void ShowSyncHiddenSymbols(List<StickySymbolBuff> buffSymbols, float delay)
    {
        foreach (var b in buffSymbols)
        {
            var buff = b as SyncHiddenSymbolBuff;
            var overlappingView = GetSymbolAtRelative(b.Y);
            var pos = overlappingView.transform.localPosition;
            pos.z -= 0.2f;
            GameObject obj = Instantiate(SyncHiddenPrefab, new Vector3(0,0,0), Quaternion.identity) as GameObject;
            obj.transform.parent = this.transform;
            obj.transform.localPosition = pos;

            overlappingView.Symbol = buff.StuckSymbol;
            overlappingView.SwappedSymbol = buff.StuckSymbol;
            overlappingView.SetSwappedParts(0,0,0);
            var swap = new StickySwappedIndex
            {
                Source = overlappingView.CurrentReelIndex,
                SwappedSymbol = buff.StuckSymbol,
            };
            StickySwaps.Add(swap);
        }
    }

    /// <summary>
    /// Rows shown at once. It divides Size.y into rows, so set it before assigning Symbols.
    /// </summary>
    public int VisibleSymbols { get; set; }

    /// <summary>
    /// The target view is taken when the call is made. After delay, a doober flies to its centre if
    /// one is assigned; 1.5 s later the view takes the new symbol and flashes.
    /// </summary>
    public void PlaySwapAnimation(int y, Symbol target, string animation, float delay)
    {
        SymbolView symbol = GetSymbolAtRelative(y);
        var seq = new Sequence();
        seq.AppendInterval(delay);
        seq.AppendCallback(() =>
        {
            if (SwapAnimationDoober != null)
            {
                SwapAnimationDoober doober = Instantiate(SwapAnimationDoober);
                doober.SetTarget(symbol.transform.position + new Vector3(symbol.Size.x / 2, -symbol.Size.y / 2, 0));
            }
        });
        seq.AppendInterval(1.5f);
        seq.AppendCallback(() =>
        {
            symbol.SwappedSymbol = target;
            symbol.Flash();
        });
        seq.Play();
    }

    /// <summary>
    /// Unhooks the click handler that Start attached.
    /// </summary>
    private void OnDestroy()
    {
        ArtSet = null;
        var item = GetComponent<tk2dUIItem>();
        item.OnClick -= ReelTouched;
    }

    /// <summary>
    /// Moves the reel |i| rows in the sign of i, one row per 0.6 s step with 0.2 s pauses before
    /// and after each step and an optional sound per step. i = -2 takes 2.0 s.
    /// </summary>
    public void Shift(int i, bool audio)
    {
        int pos = Convert.ToInt32(Mathf.Round(reelPosition));
        int dir = 1;
        if (i < 0) dir = -1;
        int shiftDistance = Mathf.Abs(i);

        var seq = new Sequence();
        for (int j = 0; j < shiftDistance; j++)
        {
            seq.AppendInterval(.2f);
            if (audio)
                seq.AppendCallback(() => SlotsAudioManager.Instance.PlaySound("ShiftingWilds", MachineName));

            seq.Append(HOTween.To(this, 0.6f, new TweenParms().Prop("ReelPosition", dir, true)));
            seq.AppendInterval(.2f);
        }

        seq.Play();
    }
}

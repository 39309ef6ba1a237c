/*
 * One reel's view: it exposes position, visible count and weighted symbols, and starts at a speed.
 * It completes at a position, optionally at once and with anticipation symbols, runs named effects
 * and raises spin and touch events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

public interface IReelView
{
    event EventHandler OnSpinStarted;
    event EventHandler OnSpinCompleted;
    event EventHandler OnReelTouched;

    float ReelPosition { get; set; }
    int VisibleSymbols { get; set; }
    List<WeightedSymbol> Symbols { get; set; }

    void StartSpin(float speed);
    void CompleteSpinAt(int position, bool immediate, List<int> anticipationSymbols);
    void DisplayReelEffect(string effect, float duration);
    void StopReelEffect(string effect);

    SymbolView GetSymbolAtRelative(int i);
}

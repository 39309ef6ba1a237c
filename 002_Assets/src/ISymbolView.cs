/*
 * Shows one Symbol and runs or stops named effects on it for a duration.
 */
using UnityEngine;
using Engine;

public interface ISymbolView
{
    Symbol Symbol { get; set; }

    void DisplaySymbolEffect(string effect, float duration);
    void StopSymbolEffect(string effect);
}

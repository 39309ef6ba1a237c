/*
 * Base view for a bonus round, which raises OnComplete when finished and can be Reset.
 */
using System;
using UnityEngine;

public interface IBonusView : IView
{
    event Action OnComplete;

    void Reset();
}

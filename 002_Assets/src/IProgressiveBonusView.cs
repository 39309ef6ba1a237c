/*
 * Progressive bonus view initialised with queues of winning and non-winning resources.
 */
using UnityEngine;
using System.Collections;
using Engine;
using System.Collections.Generic;

public interface IProgressiveBonusView : IBonusView, IView
{
    void InitWinnings(Queue<Resource> winnings, Queue<Resource> nonWinnings);
}

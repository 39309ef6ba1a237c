/*
 * Screens a transition can lead to, numbered explicitly from zero.
 */
using System;
using Engine;

    public enum TransitionTarget
    {
        MainSlot = 0,
        FreeSpinSlot = 1,
        Bonus = 2,
        Double = 3,
        Progressive = 4
    }

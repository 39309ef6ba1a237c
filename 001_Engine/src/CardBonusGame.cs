/*
 * Defines the HiLo choice options and the filters for picking the next card.
 */
using System;

namespace Engine
{
    public enum HiLoChoice{
        Low,
        Hi,
        None
    }

    public enum HiLoNextFilter
    {
        Random,
        LogicalOrRandom,
        LogicalOnlyCentered,
        Fail
    }
}

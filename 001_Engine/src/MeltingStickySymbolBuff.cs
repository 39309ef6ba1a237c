/*
 * Extends StickySymbolBuff with two turn counters, a total and the turns remaining, which this
 * class stores but never changes.
 */
namespace Engine
{
    public class MeltingStickySymbolBuff : StickySymbolBuff
    {
        public MeltingStickySymbolBuff()
        {
        }

        public int TotalTurns { get; set; }

        public int TurnsRemaining { get; set; }
    }
}

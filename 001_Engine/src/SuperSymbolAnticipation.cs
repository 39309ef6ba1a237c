/*
 * Decides whether a super-symbol anticipation applies by finding the visual buff for its symbol
 * and checking that the buff's size equals the expected count.
 */
using System.Collections.Generic;
namespace Engine
{
    public class SuperSymbolAnticipation : Anticipation
    {
        public SuperSymbolAnticipation()
        {
        }

        /// <summary>
        /// Uses the first matching buff and reports its X and Size; when no buff is found or the
        /// size differs, both outs are -1. TrueSymbol is compared with Symbol by reference, since
        /// Symbol defines no equality of its own. A Count of 0 is treated as 3, so an unset count
        /// expects a 3x3 block.
        /// </summary>
        public bool IsAnticipated(MachineSymbols symbols, List<Buff> buffs, out int reelIdx, out int size)
        {
            SuperSymbolVisualBuff buff = buffs.Find(b => (b is SuperSymbolVisualBuff) && (b as SuperSymbolVisualBuff).TrueSymbol == Symbol) as SuperSymbolVisualBuff;
            int count = Count == 0 ? 3 : Count;
            if (buff == null || buff.Size != count)
            {
                reelIdx = -1;
                size = -1;
                return false;
            }
            else
            {
                reelIdx = buff.X;
                size = buff.Size;
                return true;
            }
        }
    }
}

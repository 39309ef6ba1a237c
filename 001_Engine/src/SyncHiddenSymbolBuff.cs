/*
 * A StickySymbolBuff subtype with no added data, told apart only by its type.
 */
namespace Engine
{
    public class SyncHiddenSymbolBuff : StickySymbolBuff
    {
        public SyncHiddenSymbolBuff()
        {
        }
    }
}

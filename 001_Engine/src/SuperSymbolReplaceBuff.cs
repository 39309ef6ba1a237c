/*
 * Derives from StickySymbolBuff without adding anything; its type alone tells it apart.
 */
namespace Engine
{
    public class SuperSymbolReplaceBuff : StickySymbolBuff
    {
        public SuperSymbolReplaceBuff()
        {
        }
    }
}

/*
 * Adds nothing to StickySymbolBuff; only its type sets it apart.
 */
namespace Engine
{
    public class SuperStackSymbolBuff : StickySymbolBuff
    {
        public SuperStackSymbolBuff()
        {
        }
    }
}

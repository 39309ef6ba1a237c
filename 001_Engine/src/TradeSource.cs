/*
 * Subclass of Winning that adds only a public parameterless constructor.
 */
namespace Engine
{
    public class TradeSource : Winning
    {
        public TradeSource()
        { }
    }
}

/*
 * Subclass of Winning that adds only a public parameterless constructor.
 */
namespace Engine
{
    public class TradeResult : Winning
    {
        public TradeResult()
        { }
    }
}

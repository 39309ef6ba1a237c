/*
 * A Buff subtype that adds no members of its own.
 */
namespace Engine
{
    public class DoubleExpBuff : Buff
    {
        public DoubleExpBuff() : base() { }
    }
}

/*
 * Buff subclass with no members of its own.
 */
namespace Engine
{
	public class ResultLayoutAdjustmentBuff : Buff
	{
		public ResultLayoutAdjustmentBuff() : base ()
		{

		}
	}
}

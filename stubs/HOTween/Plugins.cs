/*
 * Stand-in for HOTween's tween plug-ins (namespace Holoville.HOTween.Plugins.Core): PlugDouble tweens a double
 * property to its end value at full double precision.
 */
namespace Holoville.HOTween.Plugins.Core
{
	public abstract class ABSTweenPlugin
	{
		internal abstract object EndValue { get; }
	}

	public class PlugDouble : ABSTweenPlugin
	{
		readonly double endValue;

		public PlugDouble(double endValue)
		{
			this.endValue = endValue;
		}

		internal override object EndValue
		{
			get { return endValue; }
		}
	}
}

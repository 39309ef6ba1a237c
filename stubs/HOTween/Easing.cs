/*
 * Part of the HOTween stand-in: the ease curves of the EaseTypes the scripts use, each mapping the fraction
 * of a tween's time (0 to 1) to the fraction of the way from start to end.
 */
using System;

namespace Holoville.HOTween
{
	internal static class Easing
	{
		internal static float Evaluate(EaseType ease, float t)
		{
			const double back = 1.70158;
			double x = t;
			switch (ease)
			{
				case EaseType.EaseInQuad:
					return (float)(x * x);
				case EaseType.EaseOutQuad:
					return (float)(x * (2 - x));
				case EaseType.EaseInOutQuad:
					return (float)(x < 0.5 ? 2 * x * x : 1 - 2 * (1 - x) * (1 - x));
				case EaseType.EaseInSine:
					return (float)(1 - Math.Cos(x * Math.PI / 2));
				case EaseType.EaseOutSine:
					return (float)Math.Sin(x * Math.PI / 2);
				case EaseType.EaseInOutSine:
					return (float)((1 - Math.Cos(x * Math.PI)) / 2);
				case EaseType.EaseOutCubic:
					return (float)(1 + Math.Pow(x - 1, 3));
				case EaseType.EaseInExpo:
					return x <= 0 ? 0f : (float)Math.Pow(2, 10 * (x - 1));
				case EaseType.EaseInBack:
					return (float)(x * x * ((back + 1) * x - back));
				case EaseType.EaseOutBack:
					return (float)(1 + (x - 1) * (x - 1) * ((back + 1) * (x - 1) + back));
				case EaseType.EaseOutBounce:
					return (float)Bounce(x);
				case EaseType.EaseOutElastic:
					if (x <= 0 || x >= 1)
					{
						return (float)x;
					}
					return (float)(Math.Pow(2, -10 * x) * Math.Sin((x - 0.075) * 2 * Math.PI / 0.3) + 1);
				default:
					return t;
			}
		}

		// Falls to 1 and bounces three times, each bounce lower.
		static double Bounce(double x)
		{
			const double k = 7.5625;
			if (x < 1 / 2.75)
			{
				return k * x * x;
			}
			if (x < 2 / 2.75)
			{
				x -= 1.5 / 2.75;
				return k * x * x + 0.75;
			}
			if (x < 2.5 / 2.75)
			{
				x -= 2.25 / 2.75;
				return k * x * x + 0.9375;
			}
			x -= 2.625 / 2.75;
			return k * x * x + 0.984375;
		}
	}
}

/*
 * Stand-in for HOTween's tween settings (TweenParms, SequenceParms, EaseType) and for the OnComplete
 * overload whose callback receives a TweenEvent. That overload is an extension method in the global
 * namespace, so that an OnComplete(delegate { ... }) call (an anonymous method without a parameter list,
 * which fits either callback type) picks the TweenCallback overload instead of being ambiguous; a callback
 * that takes the TweenEvent still finds it, with or without a using of Holoville.HOTween.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutQuad,
		EaseInSine,
		EaseOutSine,
		EaseInOutSine,
		EaseOutCubic,
		EaseInExpo,
		EaseInBack,
		EaseOutBack,
		EaseOutBounce,
		EaseOutElastic,
	}

	public class TweenParms
	{
		internal class PropParms
		{
			internal string name;
			internal object value;
			internal bool relative;
		}

		internal readonly List<PropParms> props = new List<PropParms>();
		internal float delay;
		internal int loops = 1;
		internal bool yoyo;
		internal EaseType ease = EaseType.EaseOutQuad;
		internal bool speedBased;
		internal TweenDelegate.TweenCallback onStart;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		/// <summary>Tweens the property or field with this name to the value (or by it, when relative).</summary>
		public TweenParms Prop(string propertyName, object endValue)
		{
			return Prop(propertyName, endValue, false);
		}

		public TweenParms Prop(string propertyName, object endValue, bool isRelative)
		{
			props.Add(new PropParms { name = propertyName, value = endValue, relative = isRelative });
			return this;
		}

		public TweenParms Prop(string propertyName, ABSTweenPlugin plugin)
		{
			return Prop(propertyName, plugin, false);
		}

		public TweenParms Ease(EaseType easeType)
		{
			ease = easeType;
			return this;
		}

		/// <summary>Eases by a curve; the stand-in's AnimationCurve has no keys to follow, so the ease is linear.</summary>
		public TweenParms Ease(AnimationCurve animationCurve)
		{
			ease = EaseType.Linear;
			return this;
		}

		public TweenParms Delay(float seconds)
		{
			delay = seconds;
			return this;
		}

		/// <summary>Plays this many times; -1 loops for ever.</summary>
		public TweenParms Loops(int count)
		{
			loops = count;
			return this;
		}

		public TweenParms Loops(int count, LoopType loopType)
		{
			loops = count;
			yoyo = loopType == LoopType.Yoyo;
			return this;
		}

		/// <summary>Reads the duration as a speed: units per second.</summary>
		public TweenParms SpeedBased()
		{
			speedBased = true;
			return this;
		}

		public TweenParms OnStart(TweenDelegate.TweenCallback function)
		{
			onStart = function;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback function)
		{
			onComplete = function;
			return this;
		}

		internal TweenParms OnCompleteWithEvent(TweenDelegate.TweenCallbackWParms function, object[] parms)
		{
			onCompleteWParms = function;
			onCompleteParms = parms;
			return this;
		}
	}

	public class SequenceParms
	{
		internal int loops = 1;
		internal TweenDelegate.TweenCallback onComplete;

		/// <summary>Plays the sequence this many times; -1 loops for ever.</summary>
		public SequenceParms Loops(int count)
		{
			loops = count;
			return this;
		}

		public SequenceParms OnComplete(TweenDelegate.TweenCallback function)
		{
			onComplete = function;
			return this;
		}
	}
}

/// <summary>TweenParms.OnComplete with a callback that receives a TweenEvent carrying the parameters.</summary>
internal static class HOTweenParmsCallbackWithEvent
{
	public static TweenParms OnComplete(this TweenParms parms, TweenDelegate.TweenCallbackWParms function, params object[] callbackParms)
	{
		return parms.OnCompleteWithEvent(function, callbackParms);
	}
}

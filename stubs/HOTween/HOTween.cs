/*
 * Stand-in for the HOTween tween engine (namespace Holoville.HOTween): HOTween.To and From start a Tweener
 * that changes named properties or fields of a target by reflection over a duration; Sequence runs tweens,
 * intervals and callbacks on a timeline. A hidden GameObject with HOTweenDriver advances every running tween
 * by Time.deltaTime in its Update, on the Unity stand-in's frame loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();
		static HOTweenDriver driver;

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms, false);
			Add(tweener);
			return tweener;
		}

		public static Tweener To(object target, float duration, string propertyName, object endValue)
		{
			return To(target, duration, new TweenParms().Prop(propertyName, endValue));
		}

		/// <summary>Sets the properties to the given values now and tweens them back to the values they had.</summary>
		public static Tweener From(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms, true);
			Add(tweener);
			return tweener;
		}

		/// <summary>Kills every tweener of the target, also inside sequences; gives how many.</summary>
		public static int Kill(object target)
		{
			List<Tweener> tweeners = GetTweenersByTarget(target, true);
			foreach (Tweener tweener in tweeners)
			{
				tweener.Kill();
			}
			return tweeners.Count;
		}

		/// <summary>Kills every running tween and sequence.</summary>
		public static int Kill()
		{
			ABSTweenComponent[] all = running.ToArray();
			foreach (ABSTweenComponent component in all)
			{
				component.Kill();
			}
			return all.Length;
		}

		public static List<Tweener> GetTweenersByTarget(object target, bool includeNestedTweens)
		{
			List<Tweener> found = new List<Tweener>();
			foreach (ABSTweenComponent component in running)
			{
				component.CollectTweeners(target, includeNestedTweens, found);
			}
			return found;
		}

		internal static void Add(ABSTweenComponent component)
		{
			EnsureDriver();
			if (!running.Contains(component))
			{
				running.Add(component);
			}
		}

		internal static void Remove(ABSTweenComponent component)
		{
			running.Remove(component);
		}

		static void EnsureDriver()
		{
			if (driver == null)
			{
				GameObject go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				driver = go.AddComponent<HOTweenDriver>();
			}
		}

		internal static void Update(float deltaTime)
		{
			foreach (ABSTweenComponent component in running.ToArray())
			{
				component.Advance(deltaTime);
			}
		}

		/// <summary>The frame loop that ran the tweens is gone (the scene was torn down): so are they.</summary>
		internal static void DriverDestroyed(HOTweenDriver destroyed)
		{
			if (ReferenceEquals(driver, destroyed))
			{
				driver = null;
				running.Clear();
			}
		}
	}

	/// <summary>Advances the running tweens once a frame.</summary>
	internal class HOTweenDriver : MonoBehaviour
	{
		void Update()
		{
			HOTween.Update(Time.deltaTime);
		}

		void OnDestroy()
		{
			HOTween.DriverDestroyed(this);
		}
	}

	/// <summary>The component that sets tweens up in the Unity inspector; the scripts only find and destroy it.</summary>
	public class HOTweenComponent : MonoBehaviour
	{
	}

	public interface IHOTweenComponent
	{
		bool isComplete { get; }
		void Kill();
		void Pause();
	}

	public enum LoopType
	{
		/// <summary>Every other loop plays backwards.</summary>
		Yoyo,
	}

	/// <summary>What an OnComplete callback with parameters receives.</summary>
	public class TweenEvent
	{
		readonly object[] parmsValue;

		internal TweenEvent(object[] parms)
		{
			parmsValue = parms;
		}

		/// <summary>The parameters given with the callback.</summary>
		public object[] parms
		{
			get { return parmsValue; }
		}
	}
}

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();

		public delegate void TweenCallbackWParms(TweenEvent callbackData);
	}

	/// <summary>What tweeners and sequences share: playing, pausing, killing, loops and completion.</summary>
	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		internal bool paused;
		internal bool killed;
		internal bool completed;
		internal bool started;
		internal float elapsed;
		internal int loops = 1;
		internal bool yoyo;
		internal ABSTweenComponent owner;
		internal TweenDelegate.TweenCallback onStart;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		public bool isComplete
		{
			get { return completed; }
		}

		/// <summary>Makes every other loop play backwards (Yoyo).</summary>
		public LoopType loopType
		{
			set { yoyo = value == LoopType.Yoyo; }
		}

		public void Play()
		{
			paused = false;
			if (owner == null && !killed && !completed)
			{
				HOTween.Add(this);
			}
		}

		public void Pause()
		{
			paused = true;
		}

		/// <summary>Stops the tween where it is, for good; its OnComplete is not called.</summary>
		public void Kill()
		{
			killed = true;
			HOTween.Remove(this);
		}

		/// <summary>
		/// A coroutine body that ends when the tween completes or is killed, for a script to yield on or to
		/// pass to StartCoroutine.
		/// </summary>
		public IEnumerator WaitForCompletion()
		{
			while (!completed && !killed)
			{
				yield return null;
			}
		}

		internal void Advance(float deltaTime)
		{
			if (paused || killed || completed)
			{
				return;
			}
			elapsed += deltaTime;
			SetTime(elapsed);
		}

		/// <summary>Duration of all loops, delay included; infinity when it loops for ever.</summary>
		internal abstract float TotalDuration { get; }

		/// <summary>Puts the tween at this time since it began (delay included), calling what it passes.</summary>
		internal abstract void SetTime(float time);

		/// <summary>Goes back to the start, as an enclosing sequence does when it loops.</summary>
		internal abstract void Rewind();

		internal abstract void CollectTweeners(object target, bool includeNested, List<Tweener> found);

		internal void FireStart()
		{
			if (onStart != null)
			{
				onStart();
			}
		}

		internal void Complete()
		{
			completed = true;
			HOTween.Remove(this);
			if (onComplete != null)
			{
				onComplete();
			}
			if (onCompleteWParms != null)
			{
				onCompleteWParms(new TweenEvent(onCompleteParms));
			}
		}

		internal static int Loops(int loops)
		{
			return loops == 0 ? 1 : loops;
		}
	}
}

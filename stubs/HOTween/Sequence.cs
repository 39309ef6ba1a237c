/*
 * Stand-in for HOTween's Sequence: a timeline of tweens, intervals and callbacks. Append puts an item after
 * everything appended so far, Insert at a given time. A sequence starts paused: Play runs it. With loops
 * it starts over from the beginning, its tweens going back to their start values.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		class Item
		{
			internal float time;
			internal ABSTweenComponent component;
			internal TweenDelegate.TweenCallback callback;
			internal bool called;
		}

		readonly List<Item> items = new List<Item>();
		float duration;
		int currentLoop;

		public Sequence() : this(new SequenceParms())
		{
		}

		public Sequence(SequenceParms parms)
		{
			loops = Loops(parms.loops);
			onComplete = parms.onComplete;
			paused = true;
			HOTween.Add(this);
		}

		/// <summary>Adds the tween or sequence after everything appended so far; gives the new duration.</summary>
		public float Append(IHOTweenComponent component)
		{
			return Insert(duration, component);
		}

		public float AppendCallback(TweenDelegate.TweenCallback callback)
		{
			return InsertCallback(duration, callback);
		}

		public float AppendInterval(float seconds)
		{
			duration += seconds;
			return duration;
		}

		/// <summary>Adds the tween or sequence to start at this time; gives the new duration.</summary>
		public float Insert(float time, IHOTweenComponent component)
		{
			ABSTweenComponent child = (ABSTweenComponent)component;
			HOTween.Remove(child);
			child.owner = this;
			items.Add(new Item { time = time, component = child });
			duration = Math.Max(duration, time + child.TotalDuration);
			return duration;
		}

		public float InsertCallback(float time, TweenDelegate.TweenCallback callback)
		{
			items.Add(new Item { time = time, callback = callback });
			duration = Math.Max(duration, time);
			return duration;
		}

		internal override float TotalDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
		}

		internal override void SetTime(float time)
		{
			if (killed || completed)
			{
				return;
			}
			if (!started)
			{
				started = true;
				FireStart();
			}
			if (float.IsPositiveInfinity(duration))
			{
				Run(time);
				return;
			}
			if (duration <= 0f)
			{
				Run(float.PositiveInfinity);
				Complete();
				return;
			}
			double loop = Math.Floor(time / duration);
			int lastLoop = loops < 0 ? int.MaxValue : loops - 1;
			while (currentLoop < loop && currentLoop < lastLoop)
			{
				Run(float.PositiveInfinity);
				currentLoop++;
				RewindItems();
			}
			if (loops >= 0 && loop >= loops)
			{
				Run(float.PositiveInfinity);
				if (!killed)
				{
					Complete();
				}
				return;
			}
			Run((float)(time - loop * duration));
		}

		/// <summary>Plays the items up to this time of the current loop; infinity plays them all to their end.</summary>
		void Run(float time)
		{
			foreach (Item item in items.ToArray())
			{
				if (killed)
				{
					return;
				}
				if (time < item.time)
				{
					continue;
				}
				if (item.component != null)
				{
					item.component.SetTime(time - item.time);
				}
				else if (!item.called)
				{
					item.called = true;
					item.callback();
				}
			}
		}

		void RewindItems()
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				items[i].called = false;
				if (items[i].component != null)
				{
					items[i].component.Rewind();
				}
			}
		}

		internal override void Rewind()
		{
			started = false;
			completed = false;
			elapsed = 0f;
			currentLoop = 0;
			RewindItems();
		}

		internal override void CollectTweeners(object target, bool includeNested, List<Tweener> found)
		{
			if (!includeNested)
			{
				return;
			}
			foreach (Item item in items)
			{
				if (item.component != null)
				{
					item.component.CollectTweeners(target, true, found);
				}
			}
		}
	}
}

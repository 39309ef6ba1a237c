/*
 * Stand-in for HOTween's Tweener: changes named properties or fields of its target by reflection, from the
 * values they have when it starts (after its delay) to the end values, with an ease, loops (Yoyo plays
 * every other loop backwards) and OnStart/OnComplete callbacks. It tweens float, double, int and the other
 * number types, Vector3, Vector2, Color, and Quaternion (given as a Quaternion or as Euler angles).
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		readonly object target;
		float duration;
		readonly float delay;
		readonly EaseType ease;
		readonly List<PropertyTween> props = new List<PropertyTween>();

		internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
		{
			this.target = target;
			this.duration = duration;
			delay = parms.delay;
			ease = parms.ease;
			loops = Loops(parms.loops);
			yoyo = parms.yoyo;
			onStart = parms.onStart;
			onComplete = parms.onComplete;
			onCompleteWParms = parms.onCompleteWParms;
			onCompleteParms = parms.onCompleteParms;
			foreach (TweenParms.PropParms prop in parms.props)
			{
				PropertyTween tween = PropertyTween.Create(target, prop.name, prop.value, prop.relative);
				if (tween != null)
				{
					props.Add(tween);
				}
			}
			if (isFrom)
			{
				foreach (PropertyTween tween in props)
				{
					tween.CaptureReversed();
				}
			}
			if (parms.speedBased)
			{
				float distance = props.Count == 0 ? 0f : props[0].Distance();
				this.duration = duration == 0f ? 0f : Math.Abs(distance / duration);
			}
		}

		internal override float TotalDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; }
		}

		internal override void SetTime(float time)
		{
			if (killed || completed || time < delay)
			{
				return;
			}
			if (!started)
			{
				started = true;
				foreach (PropertyTween tween in props)
				{
					tween.Capture();
				}
				FireStart();
			}
			float local = time - delay;
			if (duration <= 0f)
			{
				Apply(1f);
				Complete();
				return;
			}
			double loop = Math.Floor(local / duration);
			if (loops >= 0 && loop >= loops)
			{
				Apply(yoyo && loops % 2 == 0 ? 0f : 1f);
				Complete();
				return;
			}
			float fraction = (float)((local - loop * duration) / duration);
			if (yoyo && loop % 2 == 1)
			{
				fraction = 1f - fraction;
			}
			Apply(Easing.Evaluate(ease, fraction));
		}

		internal override void Rewind()
		{
			started = false;
			completed = false;
			elapsed = 0f;
			for (int i = props.Count - 1; i >= 0; i--)
			{
				props[i].Apply(0f);
			}
		}

		internal override void CollectTweeners(object of, bool includeNested, List<Tweener> found)
		{
			if (!killed && ReferenceEquals(target, of))
			{
				found.Add(this);
			}
		}

		void Apply(float eased)
		{
			foreach (PropertyTween tween in props)
			{
				tween.Apply(eased);
			}
		}
	}

	/// <summary>One property or field of a target on its way from a start value to an end value.</summary>
	internal class PropertyTween
	{
		object target;
		string name;
		Type type;
		PropertyInfo property;
		FieldInfo field;
		object value;
		bool relative;
		bool captured;
		// Numbers and vectors are held as up to four doubles; a Quaternion as its three Euler angles.
		double[] start;
		double[] end;

		internal static PropertyTween Create(object target, string name, object value, bool relative)
		{
			PropertyTween tween = new PropertyTween { target = target, name = name, relative = relative };
			tween.value = value is ABSTweenPlugin ? ((ABSTweenPlugin)value).EndValue : value;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = target == null ? null : target.GetType(); t != null && tween.type == null; t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
				if (p != null && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
				{
					tween.property = p;
					tween.type = p.PropertyType;
					break;
				}
				FieldInfo f = t.GetField(name, flags | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					tween.field = f;
					tween.type = f.FieldType;
				}
			}
			if (tween.type == null)
			{
				Debug.LogWarning("HOTween: " + (target == null ? "null" : target.GetType().Name) + " has no property or field " + name + " to tween");
				return null;
			}
			if (tween.Components(tween.type, tween.value, null) == null)
			{
				Debug.LogWarning("HOTween: can't tween " + name + " of type " + tween.type.Name + " to a " + (value == null ? "null" : value.GetType().Name));
				return null;
			}
			return tween;
		}

		/// <summary>Takes the current value as the start, and the end from the given value.</summary>
		internal void Capture()
		{
			if (captured)
			{
				return;
			}
			captured = true;
			start = Components(type, Get(), null);
			end = Components(type, value, start);
			if (relative)
			{
				for (int i = 0; i < end.Length; i++)
				{
					end[i] += start[i];
				}
			}
		}

		/// <summary>For From: the current value becomes the end, the given value the start, set at once.</summary>
		internal void CaptureReversed()
		{
			Capture();
			double[] swap = start;
			start = end;
			end = swap;
			Apply(0f);
		}

		/// <summary>The distance from start to end (for speed-based tweens), read before the tween starts.</summary>
		internal float Distance()
		{
			double[] from = captured ? start : Components(type, Get(), null);
			double[] to = captured ? end : Components(type, value, from);
			double sum = 0;
			for (int i = 0; i < to.Length; i++)
			{
				double d = relative && !captured ? to[i] : to[i] - from[i];
				sum += d * d;
			}
			return (float)Math.Sqrt(sum);
		}

		internal void Apply(float fraction)
		{
			if (!captured)
			{
				return;
			}
			double[] now = new double[start.Length];
			for (int i = 0; i < now.Length; i++)
			{
				now[i] = start[i] + (end[i] - start[i]) * fraction;
			}
			Set(FromComponents(now));
		}

		object Get()
		{
			return property != null ? property.GetValue(target, null) : field.GetValue(target);
		}

		void Set(object v)
		{
			if (property != null)
			{
				property.SetValue(target, v, null);
			}
			else
			{
				field.SetValue(target, v);
			}
		}

		/// <summary>
		/// The value as doubles for a member of the given type, or null when it can't be tweened. For a
		/// Quaternion member given as a Quaternion, the angles are brought within 180 degrees of reference (the
		/// start) so that it turns the short way; given as Euler angles they are taken as they are.
		/// </summary>
		double[] Components(Type memberType, object v, double[] reference)
		{
			if (v == null)
			{
				return null;
			}
			if (memberType == typeof(Vector3))
			{
				if (v is Vector3) { Vector3 a = (Vector3)v; return new double[] { a.x, a.y, a.z }; }
				if (v is Vector2) { Vector2 a = (Vector2)v; return new double[] { a.x, a.y, relative || reference == null ? 0 : reference[2] }; }
				return null;
			}
			if (memberType == typeof(Vector2))
			{
				if (v is Vector2) { Vector2 a = (Vector2)v; return new double[] { a.x, a.y }; }
				if (v is Vector3) { Vector3 a = (Vector3)v; return new double[] { a.x, a.y }; }
				return null;
			}
			if (memberType == typeof(Color))
			{
				if (v is Color) { Color c = (Color)v; return new double[] { c.r, c.g, c.b, c.a }; }
				return null;
			}
			if (memberType == typeof(Quaternion))
			{
				if (v is Vector3) { Vector3 a = (Vector3)v; return new double[] { a.x, a.y, a.z }; }
				if (!(v is Quaternion)) { return null; }
				double[] euler = EulerAngles((Quaternion)v);
				for (int i = 0; i < 3; i++)
				{
					double near = relative ? 0 : (reference == null ? euler[i] : reference[i]);
					while (euler[i] - near > 180) { euler[i] -= 360; }
					while (euler[i] - near < -180) { euler[i] += 360; }
				}
				return euler;
			}
			if (IsNumber(memberType) && IsNumber(v.GetType()))
			{
				return new double[] { Convert.ToDouble(v) };
			}
			return null;
		}

		object FromComponents(double[] c)
		{
			if (type == typeof(Vector3)) { return new Vector3((float)c[0], (float)c[1], (float)c[2]); }
			if (type == typeof(Vector2)) { return new Vector2((float)c[0], (float)c[1]); }
			if (type == typeof(Color)) { return new Color((float)c[0], (float)c[1], (float)c[2], (float)c[3]); }
			if (type == typeof(Quaternion)) { return Quaternion.Euler((float)c[0], (float)c[1], (float)c[2]); }
			if (type == typeof(double)) { return c[0]; }
			if (type == typeof(float)) { return (float)c[0]; }
			return Convert.ChangeType(Math.Round(c[0]), type);
		}

		static bool IsNumber(Type t)
		{
			return t == typeof(float) || t == typeof(double) || t == typeof(int) || t == typeof(long)
				|| t == typeof(short) || t == typeof(byte) || t == typeof(uint) || t == typeof(ulong)
				|| t == typeof(ushort) || t == typeof(sbyte) || t == typeof(decimal);
		}

		/// <summary>
		/// Euler angles in degrees (0 to 360) of a rotation made as Quaternion.Euler makes it: z about z, then
		/// x about x, then y about y.
		/// </summary>
		static double[] EulerAngles(Quaternion q)
		{
			double x = q.x, y = q.y, z = q.z, w = q.w;
			double m02 = 2 * (x * z + w * y);
			double m12 = 2 * (y * z - w * x);
			double m22 = 1 - 2 * (x * x + y * y);
			double m10 = 2 * (x * y + w * z);
			double m11 = 1 - 2 * (x * x + z * z);
			double ex = Math.Asin(Math.Max(-1, Math.Min(1, -m12)));
			double ey, ez;
			if (Math.Abs(m12) < 0.9999999)
			{
				ey = Math.Atan2(m02, m22);
				ez = Math.Atan2(m10, m11);
			}
			else
			{
				// Looking straight up or down: only y - z (or y + z) is defined; put it all in y.
				double m00 = 1 - 2 * (y * y + z * z);
				double m20 = 2 * (x * z - w * y);
				ey = Math.Atan2(-m20, m00);
				ez = 0;
			}
			double[] result = { ex * 180 / Math.PI, ey * 180 / Math.PI, ez * 180 / Math.PI };
			for (int i = 0; i < 3; i++)
			{
				result[i] = (result[i] % 360 + 360) % 360;
			}
			return result;
		}
	}
}

// Stand-in for the Unity engine: Transform, the parent/child hierarchy with local and world
// position, rotation and scale (world values compose the parents' position, rotation and scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPositionValue = Vector3.zero;
		internal Quaternion localRotationValue = Quaternion.identity;
		internal Vector3 localScaleValue = Vector3.one;

		public Vector3 localPosition
		{
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation
		{
			get { return localRotationValue; }
			set { localRotationValue = value; }
		}

		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 position
		{
			get { return (object)parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
			set { localPositionValue = (object)parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue; }
			set { localRotationValue = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return (object)parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue); }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			// An index out of range throws ArgumentOutOfRangeException from the list here, whereas
			// Unity throws a UnityException for a child out of bounds.
			return children[index];
		}

		// A child by name; a path "a/b" goes down through the children.
		public Transform FindChild(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
					return null;
				current = next;
			}
			return current;
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if ((object)newParent == (object)parentTransform)
				return;
			for (Transform t = newParent; (object)t != null; t = t.parentTransform)
			{
				if ((object)t == (object)this)
					throw new InvalidOperationException("A transform can't be made a child of itself or of its own children.");
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			List<GameObject> before = Host.ActiveSubtree(gameObject);
			if ((object)parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = newParent;
			if ((object)newParent != null)
				newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = (object)newParent == null ? Vector3.one : newParent.lossyScale;
				localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			Host.ActivationChanged(gameObject, before);
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		// Moves along the transform's own axes.
		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		/// <summary>
		/// Internal in this stub, as is InverseTransformPoint, while Unity exposes both as public
		/// methods.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, point);
			return (object)parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		internal Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = (object)parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			p = Quaternion.Inverse(localRotationValue) * (p - localPositionValue);
			return new Vector3(Divide(p.x, localScaleValue.x), Divide(p.y, localScaleValue.y), Divide(p.z, localScaleValue.z));
		}

		public IEnumerator GetEnumerator()
		{
			// Enumerates a copy of the child list taken at this call, so reparenting during a loop
			// leaves the loop unchanged; Unity's enumerator reads the live children by index.
			return new List<Transform>(children).GetEnumerator();
		}

		internal T FindInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !gameObject.activeInHierarchy)
				return default(T);
			T found = gameObject.GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in children)
			{
				found = child.FindInChildren<T>(includeInactive);
				if (found != null)
					return found;
			}
			return default(T);
		}

		internal void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !gameObject.activeInHierarchy)
				return;
			foreach (Component c in gameObject.components)
			{
				if (c is T && c.Live)
					found.Add((T)(object)c);
			}
			foreach (Transform child in children)
				child.CollectInChildren(found, includeInactive);
		}
	}
}

// Stand-in for the Unity engine: Object with Unity's null semantics (a destroyed object equals null),
// Instantiate, Destroy, FindObjectOfType and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		// A component's name is its GameObject's name.
		public string name
		{
			get
			{
				Component c = this as Component;
				return (object)c != null && (object)c.gameObjectRef != null ? c.gameObjectRef.name : objectName;
			}
			set
			{
				Component c = this as Component;
				if ((object)c != null && (object)c.gameObjectRef != null)
					c.gameObjectRef.name = value;
				else
					objectName = value;
			}
		}

		internal virtual bool Live
		{
			get { return !destroyed; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aDead = (object)a == null || !a.Live;
			bool bDead = (object)b == null || !b.Live;
			if (aDead || bDead)
				return aDead && bDead;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && o == null)
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			// Reads the objectName field, not the name property, so a component on a GameObject
			// prints its own field (empty when never set) rather than the GameObject's name, which
			// Unity prints.
			return (objectName ?? "") + " (" + GetType().FullName + ")";
		}

		// Destroyed at the end of the current frame, or at once outside the frame loop.
		public static void Destroy(Object obj)
		{
			if ((object)obj == null)
				return;
			Host.QueueDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
				go = ((Component)target).gameObject;
			if ((object)go == null)
				return;
			Transform root = go.transform;
			while ((object)root.parent != null)
				root = root.parent;
			root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Host.FindAll(type))
				return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		// As Unity, the array's element type is the type asked for.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>(Host.FindAll(type));
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in Host.FindAll(typeof(T)))
				found.Add((T)o);
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation);
		}

		// Shallow copy of a plain asset (material, texture, text...).
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}
	}

	// Copies a GameObject with its children and components, as Instantiate does: the components' public and
	// [SerializeField] fields are copied, and references into the copied hierarchy point at the copies.
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null || !original.Live)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject;
			Component sourceComponent = original as Component;
			if ((object)sourceComponent != null)
				sourceGo = sourceComponent.gameObject;
			if ((object)sourceGo == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CopyObjects(sourceGo, null, map);
			clone.name = sourceGo.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component from = pair.Key as Component;
				if ((object)from != null && !(from is Transform))
					CopyFields(from, (Component)pair.Value, map);
			}
			if (position.HasValue)
				clone.transform.position = position.Value;
			if (rotation.HasValue)
				clone.transform.rotation = rotation.Value;
			Host.Register(clone);
			if ((object)sourceComponent != null)
				return (Object)map[sourceComponent];
			return clone;
		}

		static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name, false);
			map[source] = copy;
			copy.activeSelfFlag = source.activeSelfFlag;
			copy.layer = source.layer;
			copy.tag = source.tag;
			Transform st = source.transform;
			Transform ct = copy.transform;
			map[st] = ct;
			ct.localPositionValue = st.localPositionValue;
			ct.localRotationValue = st.localRotationValue;
			ct.localScaleValue = st.localScaleValue;
			if ((object)parent != null)
			{
				ct.parentTransform = parent;
				parent.children.Add(ct);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || !c.Live)
					continue;
				Component cc = copy.CreateComponent(c.GetType());
				map[c] = cc;
			}
			foreach (Transform child in st.children)
				CopyObjects(child.gameObject, ct, map);
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			bool builtIn = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour))
					continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (!builtIn && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
						continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
				}
			}
			Behaviour fb = from as Behaviour;
			if ((object)fb != null)
				((Behaviour)to).enabledFlag = fb.enabledFlag;
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate)
				return value;
			object mapped;
			if (map.TryGetValue(value, out mapped))
				return mapped;
			if (value is Object || depth > 8)
				return value;
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array source = (Array)value;
				// A multidimensional array is shared with the clone, whereas Unity does not
				// serialize it and the clone keeps the value its new component starts with.
				if (source.Rank != 1)
					return value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in source)
					copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			// A value of any other type, such as a Dictionary or an object of a class without
			// [Serializable], is shared by reference with the clone, whereas Unity's Instantiate
			// skips fields its serializer cannot write and leaves them as the new component starts
			// them.
			if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(object).Assembly)
				return value;
			// A [Serializable] plain class is copied field by field, as Unity's serializer does.
			object clone;
			try
			{
				clone = Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return value;
			}
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					f.SetValue(clone, CopyValue(f.GetValue(value), map, depth + 1));
				}
			}
			return clone;
		}
	}

	public class ScriptableObject : Object
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}

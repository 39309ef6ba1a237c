// Stand-in for the Unity engine: GameObject, Component, Behaviour and MonoBehaviour, with components,
// activation (SetActive, activeSelf, activeInHierarchy), coroutines, Invoke and SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformRef;
		internal bool activeSelfFlag = true;
		internal bool keepOnLoad;
		internal bool assetRoot;
		internal bool registered;
		/// <summary>
		/// Unlike Unity, where GameObject has a public tag property that can be read and set, the
		/// tag here is an internal field. Scripts can only set it through Component.tag.
		/// </summary>
		internal string tag = "Untagged";
		int layerValue;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		// A GameObject made by Instantiate or for an asset is put in the scene by the caller.
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			transformRef = (Transform)CreateComponent(typeof(Transform));
			if (inScene)
				Host.Register(this);
		}

		public Transform transform { get { return transformRef; } }

		public GameObject gameObject { get { return this; } }

		public int layer
		{
			get { return layerValue; }
			internal set { layerValue = value; }
		}

		public bool activeSelf { get { return activeSelfFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transformRef; (object)t != null; t = t.parentTransform)
				{
					if (!t.gameObject.activeSelfFlag)
						return false;
				}
				return true;
			}
		}

		// True for prefabs and other objects registered as assets: they are not in the scene and get no calls.
		internal bool IsAsset
		{
			get
			{
				Transform t = transformRef;
				while ((object)t.parentTransform != null)
					t = t.parentTransform;
				return t.gameObject.assetRoot;
			}
		}

		internal bool InScene
		{
			get { return registered && !destroyed && !IsAsset; }
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
				return;
			List<GameObject> before = Host.ActiveSubtree(this);
			activeSelfFlag = value;
			Host.ActivationChanged(this, before);
		}

		internal Component CreateComponent(Type type)
		{
			Component c;
			GameObject saved = Component.pendingOwner;
			Component.pendingOwner = this;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
			finally
			{
				Component.pendingOwner = saved;
			}
			c.gameObjectRef = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			T c = (T)CreateComponent(typeof(T));
			Host.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T && c.Live)
					return (T)(object)c;
			}
			return default(T);
		}

		// Used by the serializer stand-in.
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && c.Live)
					return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return transformRef.FindInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			transformRef.CollectInChildren(found, includeInactive);
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		[ThreadStatic]
		internal static GameObject pendingOwner;
		internal GameObject gameObjectRef;

		public Component()
		{
			gameObjectRef = pendingOwner;
			pendingOwner = null;
		}

		internal override bool Live
		{
			get { return !destroyed && ((object)gameObjectRef == null || !gameObjectRef.destroyed); }
		}

		public GameObject gameObject { get { return gameObjectRef; } }

		public Transform transform { get { return (object)gameObjectRef == null ? null : gameObjectRef.transformRef; } }

		public string tag
		{
			// This property is write-only here. Unity's Component.tag can also be read.
			set { gameObjectRef.tag = value; }
		}

		public T GetComponent<T>()
		{
			return gameObjectRef.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return gameObjectRef.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return gameObjectRef.GetComponentsInChildren<T>(false);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Host.SendMessage(gameObjectRef, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Host.SendMessage(gameObjectRef, methodName, value, true, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		internal bool awoken;
		internal bool started;
		internal bool onEnableCalled;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
					return;
				enabledFlag = value;
				Host.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledFlag && (object)gameObjectRef != null && gameObjectRef.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Host.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Host.FindMethod(GetType(), methodName, value == null ? -1 : 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : new object[0];
			IEnumerator routine = m.Invoke(this, args) as IEnumerator;
			if (routine == null)
				return null;
			return Host.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Host.StopCoroutines(this, methodName);
		}

		public void Invoke(string methodName, float time)
		{
			Host.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Host.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke(string methodName)
		{
			Host.CancelInvoke(this, methodName);
		}
	}
}

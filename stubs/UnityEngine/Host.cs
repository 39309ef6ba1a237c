// Stand-in for the Unity engine: the player loop that Unity runs around the scripts (Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, coroutines, Invoke, level loads), and Host, the entry
// through which a program or a test drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		static string resourcesFolder;
		static string persistentDataPath;
		static float frameTime = 1f / 30f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly Dictionary<string, Object> registeredResources = new Dictionary<string, Object>();
		internal static readonly Dictionary<string, Object> loadedResources = new Dictionary<string, Object>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static PendingLevel pendingLevel;
		static bool inFrame;
		internal static string loadedLevel = "";

		// Raised with the level's name (or index for an additive load) when a level load takes effect.
		public static event Action<string> LevelRequested;

		public static string ResourcesFolder
		{
			get
			{
				if (resourcesFolder == null)
				{
					resourcesFolder = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
					if (string.IsNullOrEmpty(resourcesFolder))
						resourcesFolder = FindResourcesFolder();
				}
				return resourcesFolder;
			}
			set { resourcesFolder = value; }
		}

		public static string PersistentDataPath
		{
			get
			{
				if (persistentDataPath == null)
				{
					persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
					if (string.IsNullOrEmpty(persistentDataPath))
						persistentDataPath = Path.Combine(Path.GetTempPath(), "slots-persistent");
				}
				Directory.CreateDirectory(persistentDataPath);
				return persistentDataPath;
			}
			set { persistentDataPath = value; }
		}

		// Seconds of game time per frame.
		public static float FrameTime
		{
			get { return frameTime; }
			set { frameTime = value; }
		}

		static string FindResourcesFolder()
		{
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "002_Assets", "Resources");
				if (Directory.Exists(candidate))
					return candidate;
			}
			return null;
		}

		// Serves an object (a prefab GameObject, a TextAsset...) under a resource name for Resources.Load.
		// A GameObject served this way becomes an asset: it leaves the scene and gets no more calls.
		public static void RegisterResource(string name, Object asset)
		{
			GameObject go = asset as GameObject;
			if ((object)go != null)
				go.assetRoot = true;
			registeredResources[name] = asset;
		}

		// A GameObject that is an asset from the start (a prefab): its components get no Awake or other calls
		// until Instantiate copies it into the scene. Children parented to it are assets as well.
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name, false);
			go.assetRoot = true;
			go.registered = true;
			return go;
		}

		// Calls OnApplicationPause(paused) on the scene's behaviours, as Unity does when the app is sent to the
		// background or comes back.
		public static void SetPaused(bool paused)
		{
			ForEachBehaviour(false, delegate(Behaviour b) { Call(b, "OnApplicationPause", paused); });
		}

		internal static bool TryGetRegistered(string name, out Object asset)
		{
			return registeredResources.TryGetValue(name, out asset);
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
				RunFrame();
		}

		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done())
					return true;
				RunFrame();
			}
			return done();
		}

		// Destroys every object and clears coroutines, invokes, resources served, time and the loaded level.
		public static void Reset()
		{
			inFrame = false;
			foreach (GameObject go in new List<GameObject>(objects))
			{
				if ((object)go.transformRef.parentTransform == null)
					DestroyNow(go);
			}
			// Objects that an OnDisable or OnDestroy made meanwhile go too, without calls.
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			invocations.Clear();
			pendingDestroy.Clear();
			pendingLevel = null;
			registeredResources.Clear();
			loadedResources.Clear();
			loadedLevel = "";
			LevelRequested = null;
			Time.Reset();
			Application.Reset();
			Caching.Reset();
		}

		static void RunFrame()
		{
			inFrame = true;
			try
			{
				// Each frame advances game time by the same FrameTime, however much real time has
				// passed. In Unity, each step follows the real time the frame took.
				Time.Advance(frameTime);
				StartPending();
				// There is exactly one fixed step per frame, and it is FrameTime long. Unity runs
				// FixedUpdate on its own fixed timestep, so a frame can get no FixedUpdate call or
				// several.
				Time.fixedTime += frameTime;
				ForEachBehaviour(true, delegate(Behaviour b) { if (b.started) Call(b, "FixedUpdate"); });
				StepCoroutines(Phase.Fixed);
				ForEachBehaviour(true, delegate(Behaviour b) { if (b.started) Call(b, "Update"); });
				RunInvokes();
				StepCoroutines(Phase.Update);
				StartPending();
				ForEachBehaviour(true, delegate(Behaviour b) { if (b.started) Call(b, "LateUpdate"); });
				StepCoroutines(Phase.EndOfFrame);
				StartPending();
			}
			finally
			{
				inFrame = false;
			}
			foreach (Object o in pendingDestroy.ToArray())
				DestroyNow(o);
			pendingDestroy.Clear();
			if (pendingLevel != null)
			{
				PendingLevel level = pendingLevel;
				pendingLevel = null;
				LoadLevelNow(level);
			}
		}

		// Calls Start on the enabled behaviours that have not had it, as Unity does before a behaviour's first
		// Update and, for objects made during the frame, before the frame ends and its destroys take effect.
		static void StartPending()
		{
			bool startedAny = true;
			while (startedAny)
			{
				startedAny = false;
				ForEachBehaviour(true, delegate(Behaviour b)
				{
					if (b.started)
						return;
					b.started = true;
					startedAny = true;
					object result = Call(b, "Start");
					IEnumerator routine = result as IEnumerator;
					if (routine != null && b is MonoBehaviour)
						StartCoroutine((MonoBehaviour)b, routine, null);
				});
			}
		}

		// Calls the action on every behaviour of the scene's active objects (enabled ones only if asked).
		static void ForEachBehaviour(bool enabledOnly, Action<Behaviour> action)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.InScene || !go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if ((object)b == null || !b.Live || !b.awoken || (enabledOnly && !b.enabledFlag))
						continue;
					if (!go.InScene || !go.activeInHierarchy)
						break;
					action(b);
				}
			}
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.InScene || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (Component c in go.components.ToArray())
				{
					if (c.Live && type.IsInstanceOfType(c))
						yield return c;
				}
			}
		}

		// ---- objects coming and going ----

		static void Subtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transformRef.children)
				Subtree(child.gameObject, list);
		}

		// Puts a new object (and its children) in the scene and wakes its behaviours.
		internal static void Register(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			Subtree(root, all);
			foreach (GameObject go in all)
			{
				if (!go.registered)
				{
					go.registered = true;
					objects.Add(go);
				}
			}
			if (root.IsAsset)
				return;
			foreach (GameObject go in all)
			{
				if (go.activeInHierarchy && !go.destroyed)
				{
					foreach (Component c in go.components.ToArray())
						Activate(c as Behaviour);
				}
			}
		}

		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.gameObject;
			if (go.InScene && go.activeInHierarchy)
				Activate(c as Behaviour);
		}

		static void Activate(Behaviour b)
		{
			if ((object)b == null || !b.Live)
				return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b.enabledFlag && !b.onEnableCalled && b.Live && b.gameObject.activeInHierarchy)
			{
				b.onEnableCalled = true;
				Call(b, "OnEnable");
			}
		}

		static void Deactivate(Behaviour b)
		{
			if ((object)b == null)
				return;
			if (b.onEnableCalled)
			{
				b.onEnableCalled = false;
				Call(b, "OnDisable");
			}
		}

		// The objects of the subtree that are active in the hierarchy now.
		internal static List<GameObject> ActiveSubtree(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all);
			all.RemoveAll(delegate(GameObject g) { return !g.activeInHierarchy; });
			return all;
		}

		// Wakes or puts to sleep the objects of the subtree whose activeInHierarchy changed.
		internal static void ActivationChanged(GameObject go, List<GameObject> before)
		{
			if (!go.InScene)
				return;
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all);
			foreach (GameObject g in all)
			{
				bool was = before.Contains(g);
				bool now = g.activeInHierarchy;
				if (was == now)
					continue;
				foreach (Component c in g.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if ((object)b == null)
						continue;
					if (now)
					{
						Activate(b);
					}
					else
					{
						Deactivate(b);
						StopCoroutines(b, null);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if ((object)b.gameObject == null || !b.gameObject.InScene || !b.gameObject.activeInHierarchy)
				return;
			if (b.enabledFlag)
				Activate(b);
			else
				Deactivate(b);
		}

		internal static void QueueDestroy(Object obj)
		{
			if (inFrame)
			{
				if (!pendingDestroy.Contains(obj))
					pendingDestroy.Add(obj);
			}
			else
			{
				// Outside RunFrame, the object is destroyed at once, with its OnDisable and
				// OnDestroy calls made before QueueDestroy returns. In Unity, Destroy always waits
				// until after the current Update loop.
				DestroyNow(obj);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if ((object)go != null)
			{
				List<GameObject> all = new List<GameObject>();
				Subtree(go, all);
				bool inScene = go.InScene;
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components.ToArray())
					{
						if (inScene)
							Deactivate(c as Behaviour);
					}
				}
				// every OnDestroy runs before any part goes, so each still finds its siblings
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components.ToArray())
					{
						Behaviour b = c as Behaviour;
						if (inScene && (object)b != null && b.awoken && !b.destroyed)
							Call(b, "OnDestroy");
					}
				}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components.ToArray())
					{
						c.destroyed = true;
						Forget(c);
					}
					g.destroyed = true;
					objects.Remove(g);
				}
				Transform parent = go.transformRef.parentTransform;
				if ((object)parent != null)
					parent.children.Remove(go.transformRef);
			}
			else if ((object)component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + component.gameObject.name + "'.");
					return;
				}
				Behaviour b = component as Behaviour;
				bool inScene = (object)component.gameObject != null && component.gameObject.InScene;
				if (inScene)
					Deactivate(b);
				if (inScene && (object)b != null && b.awoken)
					Call(b, "OnDestroy");
				component.destroyed = true;
				if ((object)component.gameObject != null)
					component.gameObject.components.Remove(component);
				Forget(component);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Forget(Component c)
		{
			foreach (Coroutine co in coroutines)
			{
				if ((object)co.owner == (object)c)
					co.stopped = true;
			}
			invocations.RemoveAll(delegate(Invocation i) { return (object)i.owner == (object)c; });
		}

		// ---- levels ----

		class PendingLevel
		{
			internal string name;
			internal bool additive;
			internal AsyncOperation operation;
		}

		internal static void RequestLevel(string name, bool additive, AsyncOperation operation)
		{
			PendingLevel level = new PendingLevel();
			level.name = name;
			level.additive = additive;
			level.operation = operation;
			if (inFrame)
				pendingLevel = level;
			else
				LoadLevelNow(level);
		}

		// No scene is built: a level load removes the objects not kept by DontDestroyOnLoad and records the name.
		static void LoadLevelNow(PendingLevel level)
		{
			if (!level.additive)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (go.InScene && (object)go.transformRef.parentTransform == null && !go.keepOnLoad)
						DestroyNow(go);
				}
				loadedLevel = level.name;
				Time.LevelLoaded();
			}
			if (level.operation != null)
				level.operation.Complete();
			if (LevelRequested != null)
				LevelRequested(level.name);
		}

		// ---- calls by name ----

		// An instance method of the type or its bases by name; paramCount -1 takes one with 0 or 1 parameters.
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			string key = type.AssemblyQualifiedName + "|" + name + "|" + paramCount;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int n = m.GetParameters().Length;
					if (paramCount >= 0 ? n == paramCount : n <= 1)
					{
						if (found == null || n == 0)
							found = m;
					}
				}
			}
			methods[key] = found;
			return found;
		}

		// Calls a message method on a behaviour if it has one; an exception is logged, as Unity does.
		static object Call(Behaviour b, string name, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name, args.Length);
			if (m == null)
				return null;
			return Invoke(b, m, args);
		}

		static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || !c.Live)
					continue;
				MethodInfo m = FindMethod(c.GetType(), name, -1);
				if (m == null)
					continue;
				received = true;
				Invoke(c, m, m.GetParameters().Length == 1 ? new object[] { value } : new object[0]);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void QuitApplication()
		{
			ForEachBehaviour(false, delegate(Behaviour b) { Call(b, "OnApplicationQuit"); });
		}

		// ---- Invoke ----

		class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float time;
			internal float repeatRate;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeatRate)
		{
			Invocation i = new Invocation();
			i.owner = owner;
			i.method = method;
			i.time = Time.time + delay;
			i.repeatRate = repeatRate;
			invocations.Add(i);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invocations.RemoveAll(delegate(Invocation i) { return (object)i.owner == (object)owner && i.method == method; });
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invocations.ToArray())
			{
				if (i.time > Time.time || !invocations.Contains(i))
					continue;
				if (!i.owner.Live)
				{
					invocations.Remove(i);
					continue;
				}
				if (i.repeatRate > 0f)
					i.time += i.repeatRate;
				else
					invocations.Remove(i);
				MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else
					Invoke(i.owner, m, new object[0]);
			}
		}

		// ---- coroutines ----

		internal enum Phase
		{
			Fixed,
			Update,
			EndOfFrame
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!owner.Live || ((object)owner.gameObject != null && !owner.gameObject.activeInHierarchy))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(Behaviour owner, string methodName)
		{
			foreach (Coroutine c in coroutines)
			{
				if ((object)c.owner == (object)owner && (methodName == null || c.methodName == methodName))
					c.stopped = true;
			}
		}

		static void Step(Coroutine c)
		{
			c.lastStepFrame = Time.frameCount;
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				c.done = true;
				return;
			}
			c.Wait(c.routine.Current);
		}

		static void StepCoroutines(Phase phase)
		{
			int count = coroutines.Count;
			for (int i = 0; i < count && i < coroutines.Count; i++)
			{
				Coroutine c = coroutines[i];
				if (c.done || c.stopped)
					continue;
				if (!c.owner.Live || ((object)c.owner.gameObject != null && !c.owner.gameObject.activeInHierarchy))
				{
					c.stopped = true;
					continue;
				}
				if (c.Ready(phase))
					Step(c);
			}
			coroutines.RemoveAll(delegate(Coroutine c) { return c.done || c.stopped; });
		}

		internal static Coroutine StartNested(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine(owner, routine, null);
			coroutines.Add(c);
			Step(c);
			return c;
		}
	}

	public class YieldInstruction
	{
	}

	// A running coroutine; yielding it waits until it ends.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool done;
		internal bool stopped;
		internal int lastStepFrame;
		Host.Phase phase;
		float resumeTime;
		Coroutine child;
		Func<bool> until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal void Wait(object yielded)
		{
			phase = Host.Phase.Update;
			resumeTime = 0f;
			child = null;
			until = null;
			if (yielded is WaitForSeconds)
			{
				resumeTime = Time.time + ((WaitForSeconds)yielded).seconds;
			}
			else if (yielded is WaitForFixedUpdate)
			{
				phase = Host.Phase.Fixed;
			}
			else if (yielded is WaitForEndOfFrame)
			{
				phase = Host.Phase.EndOfFrame;
			}
			else if (yielded is Coroutine)
			{
				child = (Coroutine)yielded;
			}
			else if (yielded is IEnumerator)
			{
				child = Host.StartNested(owner, (IEnumerator)yielded);
			}
			else if (yielded is WWW)
			{
				WWW www = (WWW)yielded;
				until = delegate { return www.isDone; };
			}
			else if (yielded is AsyncOperation)
			{
				AsyncOperation op = (AsyncOperation)yielded;
				until = delegate { return op.isDone; };
			}
		}

		internal bool Ready(Host.Phase current)
		{
			if (current != phase)
				return false;
			if (phase != Host.Phase.Update)
				return true;
			if (lastStepFrame >= Time.frameCount)
				return false;
			if (child != null)
				return child.done;
			if (until != null)
				return until();
			return Time.time >= resumeTime;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}

// Stand-in for the Unity engine: the player loop that the host side (example/ and tests/) drives.
// It keeps the scene, calls the script messages in Unity's order, runs Invoke timers and
// coroutines on a simulated clock, and loads the scenes the host registers by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// This clock advances by frameTime on each Step and not by the wall clock as in Unity, so
		/// it stands still between frames and while commands are read.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly Stack<List<Behaviour>> deferred = new Stack<List<Behaviour>>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> toDestroy = new List<Object>();
		static string pendingScene;
		static float fixedTime;
		static bool buildingPrefab;

		/// <summary>Seconds of real time one frame takes.</summary>
		public static float frameTime = 1 / 60f;

		/// <summary>Set by Application.Quit; the host loop ends when it is.</summary>
		public static bool quit;

		class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float time;
			public float rate;
		}

		/// <summary>Clears the scene, the registered scenes, the clock and the input, for a new run.</summary>
		public static void Reset()
		{
			objects.Clear();
			behaviours.Clear();
			scenes.Clear();
			sceneOrder.Clear();
			deferred.Clear();
			invokes.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			pendingScene = null;
			fixedTime = 0;
			quit = false;
			Time.time = 0;
			Time.deltaTime = 0;
			Time.realtimeSinceStartup = 0;
			Time.frameCount = 0;
			Time.timeScale = 1;
			Application.loadedLevelName = string.Empty;
			Application.loadedLevel = -1;
			Input.Reset();
		}

		/// <summary>Registers a scene: the builder creates its objects when it is loaded.</summary>
		public static void AddScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = build;
		}

		/// <summary>Loads a scene at once, as the engine loads the first scene of a build.</summary>
		public static void LoadScene(string name) { Load(name); }

		/// <summary>Creates objects as a scene does: their Awake waits until the builder is done.</summary>
		public static void Build(Action build)
		{
			deferred.Push(new List<Behaviour>());
			try { build(); }
			finally { Flush(deferred.Pop()); }
		}

		/// <summary>Makes a prefab: a GameObject kept out of the scene, only there to be instantiated.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build = null)
		{
			bool was = buildingPrefab;
			buildingPrefab = true;
			try
			{
				GameObject go = new GameObject(name);
				if (build != null) build(go);
				return go;
			}
			finally { buildingPrefab = was; }
		}

		/// <summary>Runs frames for the given seconds of real time.</summary>
		public static void Run(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds - frameTime / 2;
			while (Time.realtimeSinceStartup < end && !quit) Step();
		}

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			Time.frameCount++;
			Time.realtimeSinceStartup += frameTime;
			float delta = frameTime * Time.timeScale;
			Input.NewFrame();

			RunStarts();

			fixedTime += delta;
			Time.deltaTime = Time.fixedDeltaTime;
			while (fixedTime >= Time.fixedDeltaTime - 1e-6f && delta > 0)
			{
				fixedTime -= Time.fixedDeltaTime;
				foreach (Behaviour b in LiveBehaviours()) if (b.live && b.started) Messages.Call((MonoBehaviour)b, "FixedUpdate", false, null);
			}

			Time.deltaTime = delta;
			Time.time += delta;
			foreach (Behaviour b in LiveBehaviours()) if (b.live && b.started) Messages.Call((MonoBehaviour)b, "Update", false, null);

			RunInvokes();
			RunCoroutines(false);
			RunCoroutines(true);

			foreach (Object o in toDestroy.ToList()) DestroyNow(o);
			toDestroy.Clear();

			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				Load(name);
			}
		}

		static List<Behaviour> LiveBehaviours()
		{
			return behaviours.Where(b => b.live && b is MonoBehaviour).ToList();
		}

		static void RunStarts()
		{
			foreach (Behaviour b in LiveBehaviours())
			{
				if (b.started || !b.live) continue;
				b.started = true;
				Messages.Call((MonoBehaviour)b, "Start", false, null);
			}
		}

		internal static void Register(GameObject go)
		{
			go.inScene = !buildingPrefab;
			if (go.inScene) objects.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(go => !go.destroyed).ToList(); }

		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
			}
		}

		internal static void Added(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || !c.gameObject.inScene) return;
			behaviours.Add(b);
			if (deferred.Count > 0)
			{
				b.pending = true;
				deferred.Peek().Add(b);
			}
			else if (c.gameObject.activeInHierarchy) Awaken(b);
		}

		static void Flush(List<Behaviour> list)
		{
			foreach (Behaviour b in list) b.pending = false;
			foreach (Behaviour b in list)
				if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Awaken(b);
		}

		static void Awaken(Behaviour b)
		{
			b.awoken = true;
			if (b is MonoBehaviour mb) Messages.Call(mb, "Awake", false, null);
			if (b.enabled && !b.isDestroyed && b.gameObject.activeInHierarchy) Enable(b);
		}

		static void Enable(Behaviour b)
		{
			b.live = true;
			if (b is MonoBehaviour mb) Messages.Call(mb, "OnEnable", false, null);
		}

		static void Disable(Behaviour b)
		{
			b.live = false;
			if (b is MonoBehaviour mb) Messages.Call(mb, "OnDisable", false, null);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.awoken || !b.gameObject.inScene || !b.gameObject.activeInHierarchy) return;
			if (b.enabled && !b.live) Enable(b);
			else if (!b.enabled && b.live) Disable(b);
		}

		internal static void ActiveChanged(GameObject root)
		{
			if (!root.inScene) return;
			foreach (GameObject go in root.transform.Tree().ToList())
			{
				bool active = go.activeInHierarchy;
				foreach (Component c in go.components.ToList())
				{
					Behaviour b = c as Behaviour;
					if (b == null || b.destroyed) continue;
					if (active)
					{
						if (!go.activeInHierarchy) break;
						if (b.pending) continue;
						if (!b.awoken) Awaken(b);
						else if (b.enabled && !b.live) Enable(b);
					}
					else
					{
						if (b.live) Disable(b);
						if (b is MonoBehaviour mb) StopCoroutines(mb, null);
					}
				}
			}
		}

		internal static void DestroyLater(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !toDestroy.Contains(obj)) toDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				// A component destroyed alone gets OnDisable but no OnDestroy in this stub, while
				// Unity also sends OnDestroy to a destroyed script.
				if (c is Behaviour b && b.live) Disable(b);
				Forget(c);
				c.owner.components.Remove(c);
				return;
			}
			foreach (GameObject child in go.transform.Tree().Reverse().ToList())
			{
				foreach (Component c in child.components.ToList())
				{
					if (c is Behaviour b && b.live) Disable(b);
					// Every script in the tree gets OnDestroy here, even one that was never
					// awoken, while Unity sends it only to objects that had been active.
					if (c is MonoBehaviour mb) Messages.Call(mb, "OnDestroy", false, null);
					Forget(c);
				}
				child.destroyed = true;
				objects.Remove(child);
			}
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			if (c is Behaviour b) behaviours.Remove(b);
			invokes.RemoveAll(i => i.target == c);
			coroutines.RemoveAll(co => co.owner == c);
		}

		internal static void RequestLoad(string name) { pendingScene = name; }

		static void Load(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in SceneObjects().Where(o => o.transform.parent == null && !o.dontDestroy).ToList()) DestroyNow(go);
			Application.loadedLevelName = name;
			Application.loadedLevel = sceneOrder.IndexOf(name);
			Build(build);
			foreach (Behaviour b in behaviours.ToList())
				if (b is MonoBehaviour mb && b.awoken && !b.isDestroyed && b.gameObject.activeInHierarchy)
					Messages.Call(mb, "OnLevelWasLoaded", true, Application.loadedLevel);
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float delay, float rate)
		{
			if (Messages.Find(target.GetType(), method).Length == 0)
			{
				Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			invokes.Add(new Invocation { target = target, method = method, time = Time.time + delay, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
		}

		// Invoke timers run on scaled time, so a time scale of 0 holds them.
		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToList())
			{
				int guard = 0;
				while (invokes.Contains(i) && i.time <= Time.time && guard++ < 1000)
				{
					if (i.rate < 0) invokes.Remove(i);
					else i.time += i.rate > 0 ? i.rate : frameTime;
					if (!i.target.isDestroyed) Messages.Call(i.target, i.method, false, null);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner && (methodName == null || c.methodName == methodName)).ToList())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || co.done)
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			co.waitingOn = co.routine.Current;
			co.resumeFrame = Time.frameCount + 1;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done || !coroutines.Contains(co)) continue;
				object wait = co.waitingOn;
				bool ready;
				if (wait is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (wait is WWW www) ready = www.isDone;
				else if (wait is Coroutine other) ready = other.done;
				else ready = Time.frameCount >= co.resumeFrame;
				if (ready) Advance(co);
			}
		}

		// Instantiate: copies the whole hierarchy, its public fields and its references into itself.
		internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = null;
			Build(() =>
			{
				clone = CloneTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map.ToList())
					if (pair.Key is Component from) Serializer.CopyFields(from, (Component)pair.Value, map);
				clone.name = source.name + "(Clone)";
				clone.transform.position = position;
				clone.transform.rotation = rotation;
			});
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			bool was = buildingPrefab;
			buildingPrefab = false;
			GameObject go = new GameObject(source.name);
			buildingPrefab = was;
			go.tag = source.tag;
			go.layer = source.layer;
			go.SetActive(source.activeSelf);
			go.transform.parent = parent;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.owner = go;
				if (c is Behaviour b) ((Behaviour)copy).SetEnabledQuietly(b.enabled);
				go.components.Add(copy);
				map[c] = copy;
				Added(copy);
			}
			foreach (Transform child in source.transform.children.ToList()) CloneTree(child.gameObject, go.transform, map);
			return go;
		}
	}

	// Unity's serializer, as far as the scripts see it: public fields are kept, never null.
	static class Serializer
	{
		/// <summary>
		/// Only public instance fields that are not readonly are kept. Unity also keeps private
		/// fields marked SerializeField and skips public ones marked NonSerialized; this stub
		/// checks neither attribute.
		/// </summary>
		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly) yield return f;
		}

		public static void FillDefaults(Component c)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				if (f.GetValue(c) != null) continue;
				if (f.FieldType == typeof(string)) f.SetValue(c, string.Empty);
				else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
		}

		public static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// Any other value, a class instance included, is shared with the original here, while
			// Unity's Instantiate gives a serializable class its own copy.
			return value;
		}
	}

	// Calls script methods by name, as SendMessage, Invoke and the engine's own messages do.
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		// The methods of that name on the most derived type that has any, private ones and those of
		// base classes included.
		public static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (cache.TryGetValue((type, name), out found)) return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod).ToArray();
				if (found.Length > 0) break;
			}
			cache[(type, name)] = found;
			return found;
		}

		public static bool Call(MonoBehaviour target, string name, bool hasArg, object arg)
		{
			if (Find(target.GetType(), name).Length == 0) return false;
			object result = Invoke(target, name, hasArg, arg);
			if (result is IEnumerator routine && target.gameObject.activeInHierarchy) Engine.StartCoroutine(target, routine, name);
			return true;
		}

		public static object Invoke(MonoBehaviour target, string name, bool hasArg, object arg)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			MethodInfo one = methods.FirstOrDefault(m => m.GetParameters().Length == 1);
			MethodInfo none = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
			object[] args;
			MethodInfo method;
			if (hasArg && one != null)
			{
				method = one;
				Type want = one.GetParameters()[0].ParameterType;
				object value = arg;
				if (value != null && !want.IsInstanceOfType(value))
				{
					try { value = Convert.ChangeType(value, want); }
					catch (Exception)
					{
						Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the argument is a " + arg.GetType().Name);
						return null;
					}
				}
				args = new object[] { value };
			}
			else if (none != null)
			{
				method = none;
				args = new object[0];
			}
			else
			{
				if (methods.Length > 0)
					Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": calling it with no parameters but it requires 1.");
				return null;
			}
			try { return method.Invoke(target, args); }
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}
}

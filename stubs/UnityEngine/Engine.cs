// The stand-in's player loop (not a Unity type): the host and the tests drive frames, scenes and assets through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;

		public static Action<string> ExternalEval;

		public static event Action OnReset;

		public static string DataFolder { get; private set; }

		/// Application.isPlaying (false for editor tools).
		public static bool IsPlaying = true;

		/// The project's Script Execution Order: type name to order (default 0, lower runs first).
		public static readonly Dictionary<string, int> ExecutionOrder = new Dictionary<string, int>();

		/// Application.platform.
		public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;

		/// Application.absoluteURL (the web page's address).
		public static string AbsoluteURL = "";

		/// The content runs inside a web page (web player or WebGL): only there does Application.ExternalEval reach the page.
		public static bool InPage => Platform == RuntimePlatform.WindowsWebPlayer || Platform == RuntimePlatform.OSXWebPlayer || Platform == RuntimePlatform.WebGLPlayer;

		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
		static readonly List<KeyValuePair<string, bool>> pendingLevels = new List<KeyValuePair<string, bool>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<Object>> assets = new Dictionary<string, Func<Object>>();
		internal static readonly Dictionary<string, Object> assetCache = new Dictionary<string, Object>();
		internal static bool buildingAsset;

		internal static double time, fixedTime;
		internal static int frameCount, fixedCount;
		internal static bool inFixed;
		internal static float timeScale = 1f, fixedDeltaTime = 0.02f;
		internal static string loadedLevelName = "";

		static Engine()
		{
			DataFolder = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			if (string.IsNullOrEmpty(DataFolder)) DataFolder = Path.Combine(AppContext.BaseDirectory, "save");
			Directory.CreateDirectory(DataFolder);
		}

		public static void Reset(string dataFolder = null)
		{
			if (PlayerPrefs.dirty) PlayerPrefs.Save();
			foreach (GameObject go in sceneObjects.Where(g => g.transform.parent == null).ToList())
				DestroyNow(go);
			foreach (Object asset in assetCache.Values) if (!ReferenceEquals(asset, null)) asset.destroyed = true;
			sceneObjects.Clear();
			components.Clear();
			behaviours.Clear();
			Coroutines.running.Clear();
			pendingDestroys.Clear();
			pendingLevels.Clear();
			assetCache.Clear();
			time = fixedTime = 0;
			frameCount = fixedCount = 0;
			inFixed = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			loadedLevelName = "";
			IsPlaying = true;
			Platform = RuntimePlatform.LinuxPlayer;
			AbsoluteURL = "";
			DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			PlayerPrefs.prefs = null;
			PlayerPrefs.dirty = false;
			Screen.width = 1280;
			Screen.height = 720;
			OnReset?.Invoke();
		}

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		public static void RegisterAsset(string name, Func<Object> build) => assets[name] = build;

		internal static Object LoadAsset(string name)
		{
			if (assetCache.TryGetValue(name, out Object cached) && cached != null) return cached;
			if (!assets.TryGetValue(name, out Func<Object> build)) return null;
			bool was = buildingAsset;
			buildingAsset = true;
			try { return assetCache[name] = build(); }
			finally { buildingAsset = was; }
		}

		public static void Step(int frames = 1)
		{
			for (int f = 0; f < frames; f++)
			{
				frameCount++;
				// Each step adds a fixed 1/60 s times timeScale, so time never follows the wall
				// clock as Unity's frame time does; with timeScale 2, one Step adds 1/30 s, which
				// gives one or two fixed steps at the default 0.02.
				time += FrameTime * timeScale;
				RunStarts();
				while (fixedTime + fixedDeltaTime <= time + 1e-7)
				{
					fixedTime += fixedDeltaTime;
					fixedCount++;
					inFixed = true;
					try { FixedStep(); }
					finally { inFixed = false; }
				}
				RunStarts();
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (mb.started) Run(LoopOf(mb.GetType()).Update, mb);
				Coroutines.Resume(Coroutines.Phase.Update);
				float dt = FrameTime * timeScale;
				foreach (Component c in components.ToArray())
					if (LoopOf(c.GetType()).Hooks && HookLive(c)) Guard(() => c.OnEngineUpdate(dt));
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (mb.started) Run(LoopOf(mb.GetType()).LateUpdate, mb);
				// OnGUI once a frame, each behaviour's layout from the top-left; GUI.Shown keeps what this frame's pass showed.
				GUI.Shown.Clear();
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (mb.started && LoopOf(mb.GetType()).OnGUI != null)
					{
						GUILayout.Begin();
						Run(LoopOf(mb.GetType()).OnGUI, mb);
					}
				Coroutines.Resume(Coroutines.Phase.EndOfFrame);
				ProcessDestroys();
				ProcessLevels();
				// Prefs that changed are written to disk at the end of every frame here, whereas
				// Unity writes them on Save or when the application quits.
				if (PlayerPrefs.dirty) PlayerPrefs.Save();
			}
		}

		static int OrderOf(MonoBehaviour mb) => ExecutionOrder.TryGetValue(mb.GetType().Name, out int order) ? order : 0;

		/// Keeps the behaviours in execution order: after every one whose order is not higher.
		static void AddBehaviour(MonoBehaviour mb)
		{
			int order = OrderOf(mb), i = behaviours.Count;
			while (i > 0 && OrderOf(behaviours[i - 1]) > order) i--;
			behaviours.Insert(i, mb);
		}

		static void FixedStep()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				Action<MonoBehaviour> fixedUpdate = LoopOf(mb.GetType()).FixedUpdate;
				if (fixedUpdate != null && Live(mb))
				{
					if (!mb.started) DoStart(mb);
					Run(fixedUpdate, mb);
				}
			}
			foreach (Component c in components.ToArray())
				if (LoopOf(c.GetType()).Hooks && HookLive(c)) Guard(() => c.OnEngineFixedUpdate(fixedDeltaTime));
			Guard(() => Physics.Step(fixedDeltaTime));
			Coroutines.Resume(Coroutines.Phase.Fixed);
		}

		/// The per-frame messages of a type as compiled calls, and whether it has the stand-in's hooks.
		sealed class Loop
		{
			public Action<MonoBehaviour> Update, FixedUpdate, LateUpdate, OnGUI;
			public bool Hooks;
		}

		static readonly Dictionary<Type, Loop> loops = new Dictionary<Type, Loop>();

		static Loop LoopOf(Type type)
		{
			if (loops.TryGetValue(type, out Loop loop)) return loop;
			var flags = BindingFlags.Instance | BindingFlags.NonPublic;
			loop = new Loop { Hooks = type.GetMethod("OnEngineUpdate", flags).DeclaringType != typeof(Component) || type.GetMethod("OnEngineFixedUpdate", flags).DeclaringType != typeof(Component) };
			if (typeof(MonoBehaviour).IsAssignableFrom(type))
			{
				loop.Update = Compile(FindMessage(type, "Update", false));
				loop.FixedUpdate = Compile(FindMessage(type, "FixedUpdate", false));
				loop.LateUpdate = Compile(FindMessage(type, "LateUpdate", false));
				loop.OnGUI = Compile(FindMessage(type, "OnGUI", false));
			}
			return loops[type] = loop;
		}

		static Action<MonoBehaviour> Compile(MethodInfo m)
		{
			if (m == null || m.GetParameters().Length != 0) return null;
			var p = System.Linq.Expressions.Expression.Parameter(typeof(MonoBehaviour));
			var call = System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Convert(p, m.DeclaringType), m);
			return System.Linq.Expressions.Expression.Lambda<Action<MonoBehaviour>>(call, p).Compile();
		}

		static void Run(Action<MonoBehaviour> message, MonoBehaviour mb)
		{
			if (message == null || !Live(mb)) return;
			try { message(mb); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabledValue && mb.go.activeInHierarchy;

		static bool HookLive(Component c) => !c.destroyed && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabledValue);

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.started && Live(mb)) DoStart(mb);
		}

		static void DoStart(MonoBehaviour mb)
		{
			mb.started = true;
			Call(mb, "Start");
		}

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---- objects ----

		internal static void Register(GameObject go)
		{
			if (go.isAsset) return;
			sceneObjects.Add(go);
			components.AddRange(go.components);
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>()) AddBehaviour(mb);
		}

		internal static void Added(Component c)
		{
			if (c.go.isAsset) return;
			components.Add(c);
			if (!(c is MonoBehaviour mb)) return;
			AddBehaviour(mb);
			if (c.go.activeInHierarchy) Enable(mb);
		}

		/// Awake and OnEnable for the behaviours under go (now active in the hierarchy).
		internal static void Activate(GameObject go)
		{
			if (go.isAsset || go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToList())
				if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Enable(mb);
			foreach (Transform child in go.transform.children.ToList())
				if (child.gameObject.activeSelf) Activate(child.gameObject);
		}

		static void Enable(MonoBehaviour mb)
		{
			// In edit mode (IsPlaying false) only [ExecuteInEditMode] behaviours run, as in the editor.
			if (!IsPlaying && !mb.GetType().IsDefined(typeof(ExecuteInEditMode), false)) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabledValue && !mb.enableCalled && !mb.destroyed && mb.go.activeInHierarchy)
			{
				mb.enableCalled = true;
				Call(mb, "OnEnable");
			}
		}

		internal static void Deactivate(GameObject go)
		{
			if (go.isAsset) return;
			foreach (Component c in go.components.ToList())
				if (c is MonoBehaviour mb)
				{
					Coroutines.Stop(mb);
					Disable(mb);
				}
			foreach (Transform child in go.transform.children.ToList())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.enableCalled) return;
			mb.enableCalled = false;
			Call(mb, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.go == null || mb.go.isAsset || !mb.go.activeInHierarchy) return;
			if (mb.enabledValue) Enable(mb);
			else Disable(mb);
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null)) return;
			pendingDestroys.Add(new KeyValuePair<Object, double>(obj, time + delay));
		}

		static void ProcessDestroys()
		{
			var due = pendingDestroys.Where(p => p.Value <= time + 1e-7).ToList();
			pendingDestroys.RemoveAll(p => p.Value <= time + 1e-7);
			foreach (var p in due) DestroyNow(p.Key);
			Compact();
		}

		static void Compact()
		{
			sceneObjects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
			behaviours.RemoveAll(c => c.destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				DestroyTree(go);
				go.transform.parent?.children.Remove(go.transform);
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Coroutines.Stop(mb);
					Disable(mb);
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToList())
			{
				if (c is MonoBehaviour mb)
				{
					Coroutines.Stop(mb);
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			foreach (Transform child in go.transform.children.ToList())
				DestroyTree(child.gameObject);
		}

		// ---- levels ----

		internal static void LoadLevel(string name, bool additive) => pendingLevels.Add(new KeyValuePair<string, bool>(name, additive));

		static void ProcessLevels()
		{
			var levels = pendingLevels.ToList();
			pendingLevels.Clear();
			// A level asked for while these load (from an Awake) loads at this same frame's end.
			for (int i = 0; i < levels.Count; i++, levels.AddRange(pendingLevels), pendingLevels.Clear())
			{
				var level = levels[i];
				if (!scenes.TryGetValue(level.Key, out Action build))
				{
					Debug.LogError("Level '" + level.Key + "' (-1) couldn't be loaded because it has not been added to the build settings.");
					continue;
				}
				if (!level.Value)
				{
					foreach (GameObject go in sceneObjects.Where(g => !g.destroyed && g.transform.parent == null && !g.dontDestroyOnLoad).ToList())
						DestroyNow(go);
					Compact();
					loadedLevelName = level.Key;
				}
				Guard(build);
			}
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string, bool), MethodInfo> messageCache = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo FindMessage(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg);
			if (messageCache.TryGetValue(key, out MethodInfo found)) return found;
			MethodInfo best = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
			{
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToList();
				MethodInfo one = ms.FirstOrDefault(m => m.GetParameters().Length == 1), none = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
				best = withArg ? one ?? none : none ?? one;
			}
			return messageCache[key] = best;
		}

		/// Calls the message method name on mb, if it has one; IEnumerator results run as coroutines.
		internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
		{
			MethodInfo m = FindMessage(mb.GetType(), name, withArg);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is IEnumerator e) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}

		/// Sends a message to every MonoBehaviour of an active object (disabled ones too, as Unity does).
		internal static bool SendMessage(GameObject go, string name, object value)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToList())
				if (c is MonoBehaviour mb && !mb.destroyed)
					received |= Call(mb, name, value, value != null);
			return received;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(mb, routine);
		}

		internal static void StopCoroutines(MonoBehaviour mb) => Coroutines.Stop(mb);
	}
}

// The start's scene builders: what the game's Unity scenes would hold, built by the names the code loads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// The scene the player opens first (its name appears nowhere in the code).
		public const string First = "Splash";

		public static void RegisterAll()
		{
			Engine.RegisterScene(First, BuildFirst);
			Engine.RegisterScene("GuiScene", GuiScene.Build);
			Engine.RegisterScene("InterScene", BuildInterScene);
			Engine.RegisterScene("RunnerLevelsMenu", Menu.Build);
			Assets.Register();
			RegisterLevelScenes();
		}

		/// "RunnerLevel" and the level content scenes: the gameplay builders implement this.
		static partial void RegisterLevelScenes();

		/// Loads the first scene as the player does at launch (it is built at the end of the next frame).
		public static void Start()
		{
			Application.LoadLevel(First);
			Engine.Step();
		}

		static void BuildFirst()
		{
			GameObject[] roots = Base();
			var persistent = Root("Persistent", typeof(SaveGameBehaviour), typeof(Achievements.AchievementManager), typeof(SupersonicManager), typeof(SocialBB.Face), typeof(CodeBehavior));
			// The web build's parts: the page's portal bridge (elsewhere no page answers it, and the save would wait for it) and the level bundles' downloader.
			if (Engine.InPage) { persistent.AddComponent<KongregateWebAPI>(); persistent.AddComponent<AssetBundlesDownloader>(); }
			Child(persistent, "Global", typeof(StoreManager), typeof(KongregateIntegration));
			var splash = Root("RunnerSplash", typeof(RunnerSplash));
			splash.GetComponent<RunnerSplash>().Music = Child(splash, "Music", typeof(AudioSource)).GetComponent<AudioSource>();
			var audio = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("MainAudio"));
			audio.name = "MainAudio";
			// The splash's music, which RunnerSplash plays when the music setting is on.
			Assets.Music(splash.GetComponent<RunnerSplash>().Music, "Splash Music", Assets.MusicGroup()).playOnAwake = false;
			Activate(roots.Concat(new[] { persistent, splash }).ToArray());
		}

		static void BuildInterScene()
		{
			Activate(Base().Concat(new[] { Root("InterScene", typeof(InterScene)) }).ToArray());
		}

		/// What every scene holds: the global ticker, the input behaviour Gui2 hands presses to, and the loading screen.
		/// The roots are returned inactive; Activate them with the rest of the scene.
		public static GameObject[] Base()
		{
			return new[] { Root("GlobalTicker", typeof(GlobalTicker), typeof(Ticker), typeof(BBInput)), Root("LoadingScreen", typeof(LoadingScreen)) };
		}

		/// A scene root, inactive until Activate, so that its behaviours wake with their fields set as in a loaded scene.
		public static GameObject Root(string name, params Type[] components)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		public static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		public static void Activate(params GameObject[] roots)
		{
			foreach (GameObject root in roots) root.SetActive(true);
		}

		/// A placeholder camera the menu camera moves to (disabled: only its transform and field of view are read).
		public static Camera Spot(GameObject parent, string name, Vector3 position)
		{
			var go = Child(parent, name, typeof(Camera), typeof(CameraHorizontalFov));
			go.transform.localPosition = position;
			var camera = go.GetComponent<Camera>();
			camera.enabled = false;
			return camera;
		}

		/// Does what a scene's saved inspector values do for c: each empty reference field whose type is a
		/// GUI part (a view, button, text, renderer, animation, transform, game object...) gets a child of
		/// the field's name holding it, and the project's components among them are filled in turn; empty
		/// arrays of parts get a few (six store items), other arrays, lists and strings become empty, as
		/// Unity's serializer leaves them. Generators are run as the editor ran them.
		public static void Fill(Component c)
		{
			Fill(c, new HashSet<Type> { c.GetType() });
			foreach (GeneratorBehaviour g in c.GetComponentsInChildren<GeneratorBehaviour>(true)) g.Regenerate();
		}

		static void Fill(Component c, HashSet<Type> path)
		{
			foreach (FieldInfo f in Serialized(c.GetType()))
			{
				Type t = f.FieldType;
				object value = f.GetValue(c);
				if (t.IsArray)
				{
					if (value != null) continue;
					Type e = t.GetElementType();
					int n = Part(e, path) ? (f.Name == "ItemButtons" ? 6 : 2) : 0;
					Array a = Array.CreateInstance(e, n);
					for (int i = 0; i < n; i++) a.SetValue(Make(c.gameObject, f.Name + i, e, path), i);
					f.SetValue(c, a);
				}
				else if (Part(t, path))
				{
					if (value as UnityEngine.Object != null) continue;
					Type named = typeof(Gui2).Assembly.GetType(f.Name);
					f.SetValue(c, Make(c.gameObject, f.Name, named != null && t.IsAssignableFrom(named) && !named.IsAbstract ? named : t, path));
				}
				else if (value == null && t == typeof(string))
					f.SetValue(c, string.Empty);
				else if (value == null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(c, System.Activator.CreateInstance(t));
			}
		}

		static object Make(GameObject parent, string name, Type t, HashSet<Type> path)
		{
			GameObject go = Child(parent, name);
			if (t == typeof(GameObject)) return go;
			if (t == typeof(Transform)) return go.transform;
			Component c = go.AddComponent(t == typeof(Renderer) ? typeof(MeshRenderer) : t == typeof(Collider) ? typeof(BoxCollider) : t);
			if (t == typeof(TMPro.TextMeshPro)) go.AddComponent<MeshRenderer>();
			if (t.Assembly == typeof(Gui2).Assembly) Fill(c, new HashSet<Type>(path) { t });
			return c;
		}

		static bool Part(Type t, HashSet<Type> path)
		{
			if (t == typeof(GameObject) || t == typeof(Transform) || t == typeof(Renderer) || t == typeof(Collider)) return true;
			if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || path.Contains(t)) return false;
			for (Type b = t; b != null; b = b.BaseType)
				if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(SingletonMonoBehaviour<>)) return false;
			return true;
		}

		static IEnumerable<FieldInfo> Serialized(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(HideInInspector)) && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						yield return f;
		}
	}
}

// The start's device and screen: reads the player's input lines, runs frames, and writes what the player would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	public static class Player
	{
		public static TextWriter Out = Console.Out;

		static readonly Dictionary<Gui2View, bool> shown = new Dictionary<Gui2View, bool>();
		static readonly Dictionary<TextMeshPro, string> texts = new Dictionary<TextMeshPro, string>();
		static readonly Dictionary<Object, string> states = new Dictionary<Object, string>();
		static string scene;
		static AudioSource[] listed;
		static Vector3 lastCamera;
		static int still;

		/// Runs the input lines until they end or one says quit; false for a line it does not understand.
		public static void Run(TextReader input)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line == "quit") return;
				if (line.Length > 0 && !line.StartsWith("#") && !Do(line))
					Out.WriteLine("? " + line + "  (tap X Y, down X Y, move X Y, up X Y, key NAME, keydown NAME, keyup NAME, press BUTTON, wait N, look, quit)");
			}
		}

		public static bool Do(string line)
		{
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			float x = 0, y = 0;
			bool at = w.Length == 3 && float.TryParse(w[1], out x) && float.TryParse(w[2], out y);
			switch (w[0])
			{
				case "tap" when at: Tap(new Vector3(x, y)); return true;
				case "down" when at: InputDevice.SetMouse(new Vector3(x, y), true); Step(1); return true;
				case "move" when at: InputDevice.SetMouse(new Vector3(x, y)); Step(1); return true;
				case "up" when at: InputDevice.SetMouse(new Vector3(x, y), false); Step(1); return true;
				case "key" when w.Length == 2 && Enum.TryParse(w[1], out KeyCode key): Press(key); return true;
				case "keydown" when w.Length == 2 && Enum.TryParse(w[1], out KeyCode key): InputDevice.SetKey(key, true); Step(1); return true;
				case "keyup" when w.Length == 2 && Enum.TryParse(w[1], out KeyCode key): InputDevice.SetKey(key, false); Step(1); return true;
				case "wait" when w.Length == 2 && int.TryParse(w[1], out int n): Step(n); return true;
				case "press" when w.Length == 2: return Press(w[1]);
				case "look" when w.Length == 1: Look(); return true;
			}
			return false;
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Engine.Step();
				Poll();
			}
		}

		static void Tap(Vector3 position)
		{
			InputDevice.SetMouse(position);
			Press(KeyCode.Mouse0);
		}

		/// A press and its release, as the device makes it (held three frames): four frames.
		static void Press(KeyCode key)
		{
			InputDevice.PressKey(key);
			Step(4);
		}

		/// Taps the button of that name (or path end) at its place on the screen, as its camera shows it.
		public static bool Press(string name)
		{
			Gui2Button button = Object.FindObjectsOfType<Gui2Button>()
				.Where(b => Path(b) == name || Path(b).EndsWith("/" + name))
				.OrderByDescending(b => Touchable(b)).ThenByDescending(b => OnScreen(b)).FirstOrDefault();
			if (button == null)
			{
				Out.WriteLine("? no button " + name);
				return true;
			}
			Tap(CameraOf(button).WorldToScreenPoint(button.transform.position));
			return true;
		}

		static Camera CameraOf(Component c)
		{
			if (Gui2.HasInstance() && c.GetComponentInParent<Gui2>() == Gui2.Instance) return Gui2.Instance.GuiCamera;
			return Gui2.HasInstance() && Gui2.Instance.MainCamera != null ? Gui2.Instance.MainCamera : Camera.main;
		}

		static bool Touchable(Gui2View view) => view.gameObject.activeInHierarchy && (!Gui2.HasInstance() || Gui2.Instance.CanTouch(view));

		static bool OnScreen(Component c)
		{
			Camera camera = CameraOf(c);
			if (camera == null) return false;
			Vector3 v = camera.WorldToViewportPoint(c.transform.position);
			return v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
		}

		static bool Seen(Gui2View view)
		{
			for (Gui2View v = view; v != null; v = v.Parent)
				if (!v.Visible || !v.gameObject.activeInHierarchy) return false;
			return OnScreen(view);
		}

		static bool Shown(Gui2View view)
		{
			while (view is Gui2Button && view.Parent != null) view = view.Parent;
			return view is Gui2Button || shown.TryGetValue(view, out bool seen) && seen;
		}

		static string Path(Component c)
		{
			string path = Name(c.transform);
			for (Transform t = c.transform.parent; t != null && t.parent != null && t.GetComponent<Gui2>() == null; t = t.parent)
				path = Name(t) + "/" + path;
			return path;
		}

		/// The object's name; the second and later of siblings so named (clones) get "#2", "#3"...
		static string Name(Transform t)
		{
			int n = 1;
			for (int i = 0; t.parent != null && t.parent.GetChild(i) != t; i++)
				if (t.parent.GetChild(i).name == t.name) n++;
			return n == 1 ? t.name : t.name + "#" + n;
		}

		/// Writes what changed on the screen since the last call: scene, views shown or hidden (with their buttons), texts,
		/// the level buttons' states, the statues' pieces and where the menu camera came to rest.
		public static void Poll()
		{
			if (Application.loadedLevelName != scene)
				Out.WriteLine("== scene " + (scene = Application.loadedLevelName));
			// Views inside views are written when they hold something to read or press.
			var views = Object.FindObjectsOfType<Gui2View>().Where(v => !(v is Gui2Button) && (v.Parent == null || v.GetComponentInChildren<Gui2Button>() != null || v.GetComponentInChildren<TextMeshPro>() != null)).ToList();
			foreach (Gui2View gone in shown.Keys.Where(v => v == null || !views.Contains(v)).ToList())
			{
				if (shown[gone]) Out.WriteLine("hide " + (gone == null ? "(destroyed view)" : Path(gone)));
				shown.Remove(gone);
			}
			foreach (Gui2View view in views)
			{
				bool seen = Seen(view);
				if (!shown.TryGetValue(view, out bool was) || was == seen)
				{
					// A view is first looked at the frame after it appears, once its scene has started.
					shown[view] = was && seen;
					continue;
				}
				shown[view] = seen;
				Out.WriteLine(seen ? "show " + Path(view) + Buttons(view) : "hide " + Path(view));
			}
			foreach (TextMeshPro text in Object.FindObjectsOfType<TextMeshPro>())
			{
				Gui2View owner = text.GetComponentInParent<Gui2View>();
				string value = (owner == null || Seen(owner) && Shown(owner)) && !(owner is Gui2LevelButton) ? text.text : null;
				texts.TryGetValue(text, out string before);
				texts[text] = value;
				if (value != before && !string.IsNullOrEmpty(value))
					Out.WriteLine("  " + (owner == null ? text.name : Path(owner) + "/" + text.name) + ": \"" + value + "\"");
			}
			if (Runner.HasInstance() && BulletBoy.Instance != null)
				State(BulletBoy.Instance, "character", Scenes.RunState());
			foreach (LevelButtons levels in Object.FindObjectsOfType<LevelButtons>())
				State(levels, levels.name, string.Join(" ", levels.Buttons.Select(b => b.name + ":" + (b.Completed.activeSelf ? "done" : b.Current.activeSelf ? "open" : "locked") + (b.PieceGrabbed.activeSelf ? "+piece" : ""))));
			foreach (RunnerStatue statue in Object.FindObjectsOfType<RunnerStatue>())
			{
				var parts = statue.GetComponentsInChildren<Renderer>().Where(r => r.enabled && r.name.StartsWith("Part")).Select(r => r.name).ToArray();
				State(statue, statue.name + " pieces", parts.Length == 0 ? "none" : string.Join(" ", parts));
			}
			// The developer build's list of playing sources, as its inspector shows it (at its start and on key A).
			foreach (DebugPlayingSources debug in Object.FindObjectsOfType<DebugPlayingSources>())
				if (debug.Sources != null && debug.Sources != listed) Out.WriteLine("DebugPlayingSources: " + Sounds(listed = debug.Sources));
			if (RunnerMenuCamera.HasInstance())
			{
				Vector3 position = RunnerMenuCamera.Instance.transform.position;
				still = position == lastCamera ? still + 1 : 0;
				Camera spot = Object.FindObjectsOfType<Camera>().FirstOrDefault(c => !c.enabled && (c.transform.position - position).magnitude < 0.01f);
				State(RunnerMenuCamera.Instance, "camera", still < 5 ? null : spot != null ? Path(spot) : position.ToString());
				lastCamera = position;
			}
		}

		/// Writes what is shown of a thing when it changes (from the frame after the thing appears).
		static void State(Object thing, string what, string value)
		{
			bool known = states.TryGetValue(thing, out string before);
			if (known && value == null) return;
			states[thing] = known ? value : null;
			if (known && before != value) Out.WriteLine(what + ": " + value);
		}

		static string Buttons(Gui2View view)
		{
			var names = view.GetComponentsInChildren<Gui2Button>().Where(b => b != view && b.Parent == view && Touchable(b)).Select(b => Name(b.transform)).ToArray();
			return names.Length == 0 ? string.Empty : "  [" + string.Join(", ", names) + "]";
		}

		/// Lists the views on screen with their buttons, the sounds heard (a scheduled source waits at time 0), and what OnGUI
		/// shows: texts, and buttons with the place to tap them.
		static void Look()
		{
			foreach (var pair in shown.Where(p => p.Value && p.Key != null))
				Out.WriteLine("  on screen: " + Path(pair.Key) + Buttons(pair.Key));
			AudioSource[] playing = Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.time > 0).ToArray();
			if (playing.Length > 0) Out.WriteLine("  playing: " + Sounds(playing));
			if (GUI.Shown.Count > 0)
				Out.WriteLine("  gui: " + string.Join(", ", GUI.Shown.Select(c => c.button is Rect r ? "[" + c.text + "] at " + (int)r.center.x + " " + (int)(Screen.height - r.center.y) : "\"" + c.text + "\"")));
		}

		static string Sounds(AudioSource[] sources) => sources.Length == 0 ? "none" : string.Join(", ", sources.Select(s => (s.clip != null ? s.clip.name : s.name) + (Assets.Muted(s) ? " (muted)" : "")));

		public static void Clear()
		{
			shown.Clear();
			texts.Clear();
			states.Clear();
			scene = null;
			listed = null;
		}
	}
}

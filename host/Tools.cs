// The editor's part: runs one editor tool by name (--tool NAME) over the host's builders: a generator, an edit-mode
// preview (Application.isPlaying false), the level editor's shortcut, the statue screenshooter or a content helper.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	/// <summary>
	/// Run is the only entry point: it checks the name, counts logged errors, registers scenes and
	/// reloads levels, then calls a table entry or Preview and reports the outcome.
	/// </summary>
	public static class Tools
	{
		/// <summary>
		/// Names map to actions that build objects and print them through Show; BezierGenerator and
		/// BezierMesh share one action. In the PrefabSave entry the assignment's value, the new
		/// PrefabTarget object, is what gets shown, and BakeBackup shows only the instantiated
		/// copy, not the object it was cloned from.
		/// </summary>
		static readonly Dictionary<string, Action> tools = new Dictionary<string, Action>
		{
			{ "LevelButtons", () => Show(Buttons().Buttons) },
			{ "LevelButtonPadGenerator", LevelButtonPads },
			{ "StatuePieces", () => Show(Generate<StatuePieces>().Statues.SelectMany(s => s.Parts).ToArray()) },
			{ "StatuesGenerator", () => Show(Generate<StatuesGenerator>().Statues) },
			{ "BezierGenerator", BezierPath },
			{ "BezierMesh", BezierPath },
			{ "LevelEditorHelper", LevelEditor },
			{ "StatueScreenshooter", Screenshooter },
			{ "RemoveAnimationCurve", RemoveCurves },
			{ "RampInterpolation", Ramp },
			{ "ColliderBackup", Colliders },
			{ "BakeBackup", () => Show(Object.Instantiate(new GameObject("Baked").AddComponent<BakeBackup>()).gameObject) },
			{ "PrefabSave", () => Show(new GameObject("PrefabSave").AddComponent<PrefabSave>().PrefabTarget = new GameObject("PrefabTarget")) },
		};

		/// Runs the tool name; its result is printed. 0 when it ran with no error logged.
		public static int Run(string name)
		{
			// Assembly.GetType needs the full name, namespace included, and gives null when no
			// type matches.
			Type preview = typeof(Gui2).Assembly.GetType(name);
			// Only an ExecuteInEditMode declared on the type itself counts, since inherit is
			// false.
			bool edit = preview != null && preview.IsDefined(typeof(ExecuteInEditMode), false);
			// Exit code 2: the name is neither a tool nor an edit-mode component. A tool name wins
			// over a component of the same name.
			if (!tools.ContainsKey(name) && !edit)
			{
				Console.Error.WriteLine("tools: " + string.Join(", ", tools.Keys) + ", or a component with [ExecuteInEditMode]");
				return 2;
			}
			int errors = 0;
			// Subscribed before any setup, so errors logged by RegisterAll and Reload count as
			// well.
			Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors++; };
			Scenes.RegisterAll();
			RunnerLevels.Reload();
			// Only these three tools run with IsPlaying true; the others, and every preview, run
			// with it false.
			Engine.IsPlaying = name == "LevelEditorHelper" || name == "StatueScreenshooter" || name == "RemoveAnimationCurve";
			try
			{
				if (tools.ContainsKey(name)) tools[name]();
				else Preview(preview);
			}
			catch (Exception e) { Debug.LogException(e); }
			// A thrown exception was logged above with LogType.Exception, so the handler counted
			// it and the run reports errors and exits 1.
			Console.WriteLine("== " + name + ": " + (errors == 0 ? "done" : errors + " errors"));
			return errors == 0 ? 0 : 1;
		}

		static void Show(IEnumerable<Component> items) => Show(items.Select(c => c.gameObject).ToArray());

		static void Show(params GameObject[] items)
		{
			foreach (GameObject go in items)
			{
				string path = go.name;
				// Walks up the parents to print a full path such as Menu/RunnerMenu/Statues; hide
				// flags are added only when some are set.
				for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
				Console.WriteLine(path + " at " + go.transform.position + (go.hideFlags != HideFlags.None ? " (" + go.hideFlags + ")" : ""));
			}
		}

		/// One level button per level, as the menu holds them, collected by the generator.
		static LevelButtons Buttons()
		{
			var buttons = new GameObject("LevelButtons").AddComponent<LevelButtons>();
			// LevelCount buttons 1.6 apart along x, then one Regenerate once all children exist.
			for (int i = 0; i < RunnerLevels.LevelCount; i++)
			{
				var button = Scenes.Child(buttons.gameObject, "Level" + i, typeof(Gui2LevelButton));
				button.transform.localPosition = new Vector3(i * 1.6f, -4, 0);
			}
			buttons.Regenerate();
			return buttons;
		}

		static void LevelButtonPads()
		{
			var pads = new GameObject("LevelPads").AddComponent<LevelButtonPadGenerator>();
			// Both fields are set before Regenerate; only the generator's direct children are
			// printed, as enumerating a Transform yields its direct children.
			pads.LevelButtonsParent = Buttons().transform;
			pads.LevelPadPrefab = new GameObject("LevelPad", typeof(MeshFilter), typeof(MeshRenderer));
			pads.Regenerate();
			Show(pads.transform.Cast<Transform>().Select(t => t.gameObject).ToArray());
		}

		static T Generate<T>() where T : GeneratorBehaviour
		{
			// The object is named after the type; the caller reads the generated results from the
			// returned component.
			var generator = new GameObject(typeof(T).Name).AddComponent<T>();
			generator.Regenerate();
			return generator;
		}

		/// A camera path generated through points (as a level's path is), then from the template curves to Distance.
		static void BezierPath()
		{
			var curves = new GameObject("Curves");
			// Two template curves of three points at x = 0, 30 and 60; (c + i) % 2 * 5 makes y
			// alternate, 0, 5, 0 for the first and 5, 0, 5 for the second.
			for (int c = 0; c < 2; c++)
			{
				var curve = Scenes.Child(curves, "Curve" + c, typeof(CameraPathBezier));
				curve.GetComponent<CameraPathBezier>().controlPoints = Enumerable.Range(0, 3).Select(i => {
					var point = Scenes.Child(curve, "Point" + i, typeof(CameraPathBezierControlPoint));
					point.transform.position = new Vector3(i * 30, (c + i) % 2 * 5, 0);
					return point.GetComponent<CameraPathBezierControlPoint>();
				}).ToArray();
			}
			// Both passes use the same template curves: the first through three fixed points, the
			// second with Generate.
			foreach (bool random in new[] { false, true })
			{
				var path = new GameObject(random ? "GeneratedPath" : "PathThroughPoints", typeof(MeshRenderer), typeof(CameraPathBezier), typeof(BezierMesh));
				var generator = path.AddComponent<BezierGenerator>();
				generator.Curves = curves;
				if (random) generator.Generate();
				else generator.GenerateFromPoints(new List<Vector3> { new Vector3(-5, 0, 0), new Vector3(40, 6, 0), new Vector3(90, 0, 0) });
				Show(path.GetComponent<CameraPathBezier>().controlPoints);
				Mesh mesh = path.GetComponent<MeshFilter>().mesh;
				Console.WriteLine(path.name + ": mesh of " + mesh.vertices.Length + " vertices, bounds " + mesh.bounds);
			}
		}

		static void LevelEditor()
		{
			var helper = new GameObject("LevelEditorHelper").AddComponent<LevelEditorHelper>();
			helper.LoadLevel = 1;
			// After two frames the loaded level and Runner.NextLoadLevel are printed.
			Engine.Step(2);
			Console.WriteLine("loaded " + Application.loadedLevelName + ", Runner.NextLoadLevel " + Runner.NextLoadLevel);
		}

		static void Screenshooter()
		{
			var shooter = new GameObject("StatueScreenshooter").AddComponent<StatueScreenshooter>();
			shooter.Pieces = Generate<StatuePieces>();
			shooter.Statues = Generate<StatuesGenerator>();
			int shots = shooter.Statues.Statues.Length + shooter.Pieces.Statues.Sum(s => s.Parts.Length);
			// Steps 1 second plus 0.2 per shot, in frames: 25 shots give 6 seconds, which a
			// FrameTime of 0.02 turns into 300 frames; the cast drops any fraction.
			Engine.Step((int)((1 + shots * 0.2f) / Engine.FrameTime));
		}

		static void RemoveCurves()
		{
			var animated = new GameObject("Animated", typeof(Animation));
			var clip = new AnimationClip { name = "Idle" };
			animated.GetComponent<Animation>().AddClip(clip, clip.name);
			var arm = Scenes.Child(animated, "Arm");
			// Hierarchy Animated/Arm/Hand: the Idle clip is registered on the root's Animation and
			// named on the Hand's component, then one Engine.Step runs it.
			Scenes.Child(arm, "Hand", typeof(RemoveAnimationCurve)).GetComponent<RemoveAnimationCurve>().ClipName = "Idle";
			Engine.Step();
		}

		static void Ramp()
		{
			var ramps = new[] { Color.black, Color.white }.Select(color => {
				var ramp = new Texture2D(4, 1);
				ramp.SetPixels(Enumerable.Repeat(color, 4).ToArray());
				return ramp;
			}).ToArray();
			// Blends a solid black and a solid white 4x1 ramp; the first pixel at 0.5 is printed.
			var ramp = new RampInterpolation(ramps[0], ramps[1], 20);
			Console.WriteLine("ramp at 0.5: " + ramp.GetTexture(0.5f).GetPixels()[0]);
		}

		static void Colliders()
		{
			var original = new GameObject("Original", typeof(BoxCollider), typeof(SphereCollider), typeof(CapsuleCollider), typeof(MeshCollider));
			var copy = new GameObject("Restored");
			var backups = new ColliderBackup[] { new BoxColliderBackup(), new SphereColliderBackup(), new CapsuleColliderBackup(), new MeshColliderBackup() };
			foreach (Collider c in original.GetComponents<Collider>())
			{
				// The backup is chosen by type name, BoxCollider giving BoxColliderBackup; First
				// throws InvalidOperationException when no name matches.
				ColliderBackup backup = backups.First(b => b.GetType().Name == c.GetType().Name + "Backup");
				backup.backup(c);
				// Each restore adds to the same copy, whose collider types are listed at the end.
				backup.restore(copy);
			}
			Console.WriteLine(copy.name + ": " + string.Join(", ", copy.GetComponents<Collider>().Select(c => c.GetType().Name)));
		}

		/// The editor's preview of an [ExecuteInEditMode] component on a blank object: its Awake, Start and Updates, its
		/// gizmos; with the cannon, target, path or obstacle its fields name.
		static void Preview(Type type)
		{
			var go = new GameObject(type.Name);
			// Deactivated first: Unity defers Awake on an inactive object until it is activated
			// below, so the Cannon, Camera and field values are in place when the component wakes.
			go.SetActive(false);
			if (typeof(CannonContainer).IsAssignableFrom(type) || type == typeof(AimAt) || type == typeof(VariableFireSpeed)) go.AddComponent<Cannon>();
			if (type == typeof(CameraHorizontalFov)) go.AddComponent<Camera>();
			var component = go.AddComponent(type);
			// One target at (20, 5, 0) serves both AimAt and CircleBasedTranslation.
			var target = new GameObject("Target").transform;
			target.position = new Vector3(20, 5, 0);
			if (component is AimAt aim) aim.who = target;
			if (component is CircleBasedTranslation circle)
			{
				circle.Target = target;
				circle.Radius = 5;
			}
			if (component is CannonWaterPath water)
			{
				water.Path = new GameObject("Path", typeof(CameraPathBezierAnimator)).GetComponent<CameraPathBezierAnimator>();
				water.Path.bezier = Path(water.Path.gameObject);
			}
			if (component is PathTranslation translation)
			{
				translation.Path = Path(new GameObject("Path"));
				translation.Obstacle = Scenes.Child(go, "Obstacle", typeof(Rigidbody));
				translation.StartTimes = new float[0];
			}
			if (component is DoubleDoor)
				foreach (string part in new[] { "Top", "Bottom", "PressTop", "PressBottom" })
				{
					var animation = Scenes.Child(go, part, typeof(Animation)).GetComponent<Animation>();
					// Every part gets Close and Open clips, each 1 second long.
					foreach (string clip in new[] { "Close", "Open" }) animation.AddClip(new AnimationClip { name = clip, length = 1 }, clip);
				}
			go.SetActive(true);
			Engine.Step(2);
			// PathTranslation ticks in edit mode (it rebuilds its obstacles lazily for that).
			(component as PathTranslation)?.Tick();
			// Only a non-public instance OnDrawGizmos is found; when there is none, ?. skips the
			// call.
			type.GetMethod("OnDrawGizmos", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
			Show(go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray());
			Console.WriteLine(type.Name + " rotation " + go.transform.rotation.eulerAngles);
			if (go.GetComponent<Cannon>() != null) Console.WriteLine("fire speed " + go.GetComponent<Cannon>().FireSpeed);
			if (go.GetComponent<Camera>() != null) Console.WriteLine("field of view " + go.GetComponent<Camera>().fieldOfView);
			if (go.GetComponent<MeshFilter>() != null)
				Console.WriteLine("mesh of " + go.GetComponent<MeshFilter>().mesh.vertices.Length + " vertices in " + go.GetComponent<MeshFilter>().mesh.subMeshCount + " submeshes");
		}

		static CameraPathBezier Path(GameObject go)
		{
			var path = go.AddComponent<CameraPathBezier>();
			// Two control points, at the origin and (30, 10, 0), become Point0 and Point1 under
			// go.
			path.controlPoints = new[] { new Vector3(0, 0, 0), new Vector3(30, 10, 0) }.Select((p, i) => {
				var point = Scenes.Child(go, "Point" + i, typeof(CameraPathBezierControlPoint));
				point.transform.position = p;
				return point.GetComponent<CameraPathBezierControlPoint>();
			}).ToArray();
			return path;
		}
	}
}

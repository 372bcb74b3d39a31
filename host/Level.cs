// The start's run builders: "RunnerLevel" (the runner, the character and the run's prefabs), the level content scenes
// the level data names (sections of cannons), and the run's prefabs loaded by name (HelmetSparks, HitEffect, RagdollBB).
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// The level content scenes the level data names; each holds the same blank sections.
		public static readonly string[] LevelScenes = { "RunnerCity", "RunnerIndustrial", "RunnerRuins", "RunnerMines" };

		/// Runner.Prefabs.
		static readonly string[] RunPrefabs = { "BulletBoy", "Main Camera", "MovingWall", "PowerUpManager", "CannonManager", "ComboManager" };

		/// The host's --build development: the run holds the developer build's debug HUD, frame counter and playing-sources list.
		public static bool DevelopmentBuild;

		/// Every section is this wide; its start cannon aims 45 degrees up-right and, fired, lands in the next one.
		public const float SectionWidth = 20;

		static partial void RegisterLevelScenes()
		{
			Engine.RegisterScene("RunnerLevel", BuildRunnerLevel);
			foreach (string name in LevelScenes)
			{
				string scene = name;
				Engine.RegisterScene(scene, () => BuildLevelScene(scene));
			}
			Engine.RegisterAsset("HelmetSparks", () => Prefab("HelmetSparks", typeof(ParticleEmitter)));
			Engine.RegisterAsset("HitEffect", () => Prefab("HitEffect", typeof(ParticleSystem), typeof(CFX_AutoDestructShuriken)));
			Engine.RegisterAsset("RagdollBB", () => Prefab("RagdollBB", typeof(Rigidbody), typeof(SphereCollider)));
			foreach (string name in RunPrefabs)
			{
				string prefab = name;
				Engine.RegisterAsset("Run/" + prefab, () => RunPrefab(prefab));
			}
			Engine.RegisterAsset("Run/Debug", () => Prefab("Debug", typeof(DebugHUD), typeof(HUDFPS), typeof(DebugPlayingSources)));
		}

		/// The run as the player sees it: the character's state, and the section and cannon it sits in (null outside a
		/// run); the distance is the game's counter (CounterView).
		public static string RunState()
		{
			BulletBoy bulletBoy = Runner.HasInstance() ? BulletBoy.Instance : null;
			if (bulletBoy == null) return null;
			Cannon cannon = bulletBoy.CurrentCannon;
			if (cannon == null) return bulletBoy.State.ToString();
			return bulletBoy.State + " in " + cannon.transform.parent.name + "/" + cannon.name;
		}

		/// An asset: a prefab that Instantiate copies into the scene.
		static GameObject Prefab(string name, params System.Type[] components)
		{
			var go = new GameObject(name);
			foreach (System.Type t in components) go.AddComponent(t);
			return go;
		}

		/// LevelPreloader loads the level scenes and starts the runner; Runner.Load instantiates its prefabs under
		/// Ingame/BulletBoyAndStuff.
		static void BuildRunnerLevel()
		{
			var roots = new List<GameObject>(Base());
			roots.Add(Root("LevelPreloader", typeof(LevelPreloader)));
			GameObject ingame = Root("Ingame", typeof(Ticker));
			roots.Add(ingame);
			var runner = Child(ingame, "ZoneRunner", typeof(Runner)).GetComponent<Runner>();
			// Under the scene's ticker: it wakes with the scene (taking a replay's seed before the runner's first reset)
			// and is set up with the runner when the level activates.
			Child(ingame, "Recorder", typeof(Recorder));
			var prefabs = new List<GameObject>();
			foreach (string name in RunPrefabs)
				prefabs.Add((GameObject)Resources.Load("Run/" + name));
			if (DevelopmentBuild) prefabs.Add((GameObject)Resources.Load("Run/Debug"));
			runner.Prefabs = prefabs.ToArray();
			// As the scene was saved for playing it from the editor; Load replaces it with the level's scenes.
			runner.Scenes = new[] { new RunnerScene { Name = LevelScenes[0] } };
			Activate(roots.ToArray());
		}

		static GameObject RunPrefab(string name)
		{
			var go = new GameObject(name);
			switch (name)
			{
				case "BulletBoy":
					GameObject collider = Child(go, "Collider", typeof(CapsuleCollider), typeof(Rigidbody), typeof(CannoneerCollider));
					var capsule = collider.GetComponent<CapsuleCollider>();
					capsule.isTrigger = true;
					capsule.radius = 0.3f;
					capsule.height = 1;
					collider.GetComponent<Rigidbody>().isKinematic = true;
					Child(go, "BB");
					Child(go, "Trail", typeof(TrailRenderer));
					go.AddComponent<BulletBoy>().HitEffect = (GameObject)Resources.Load("HitEffect");
					break;
				case "Main Camera":
					go.tag = "MainCamera";
					go.AddComponent<Camera>();
					go.AddComponent<CameraHorizontalFov>();
					go.AddComponent<FocusCamera>();
					go.AddComponent<RunnerCamera>();
					break;
				case "MovingWall":
					go.transform.position = new Vector3(-25, 0, 0);
					var wall = go.AddComponent<BoxCollider>();
					wall.isTrigger = true;
					wall.size = new Vector3(2, 40, 4);
					go.AddComponent<AudioSource>();
					go.AddComponent<MovingWall>();
					break;
				case "PowerUpManager":
					Child(go, "DrillHead", typeof(DrillHeadAbility)).GetComponent<DrillHeadAbility>().HotheadDebrisPrefab = Prefab("HotheadDebris", typeof(ParticleSystem));
					Child(go, "Bouncy", typeof(BounceAbility));
					Child(go, "SlowMo", typeof(SlowMoAbility));
					Child(go, "Dive", typeof(DiveAbility)).GetComponent<DiveAbility>().ParticlesPrefab = Prefab("DiveParticles", typeof(ParticleSystem));
					Child(go, "Ballistics", typeof(BallisticsAbility));
					go.AddComponent<PowerUpManager>();
					break;
				case "CannonManager":
					go.AddComponent<CannonManager>();
					break;
				case "ComboManager":
					go.AddComponent<ComboManager>();
					go.AddComponent<LongJumpCheer>();
					break;
			}
			return go;
		}

		/// A level content scene: its root named as the scene, "Sections" inactive until the runner takes them. Sections
		/// "Hop" and "Hop #2" (any level), "Turn" (its cannon turns between up and up-right: fire on the right beat),
		/// "Bird" (a bird flying up and down across the flight: it kills; the bouncy hint on the way to it), "Easy Hop"
		/// (tag Easy: the drill head hint and a wall that the drill head level lowers into the flight), "Hold" (a cannon
		/// turned while held and fired on release: a tap lands in the next cannon unless it is Moving, a hold of a fifth of a second aims over
		/// it into the one after, a high stakes jump; the hold tutorial), "Moving" (its cannon slides to and fro along the
		/// line of the up-right shots, so that it catches them wherever it is) and "End" (tag End, the end cannon).
		static void BuildLevelScene(string scene)
		{
			GameObject root = Root(scene);
			GameObject sections = Child(root, "Sections");
			sections.SetActive(false);
			Section(sections, "Hop", "Hop");
			Section(sections, "Hop #2", "Hop");
			Section(sections, "Turn", "Turn").Rotation.ArbitraryDirections = new float[] { 45, 0 };
			var bird = Child(Section(sections, "Bird", "Bird").transform.parent.gameObject, "Bird", typeof(BoxCollider), typeof(Obstacle), typeof(LinearTranslation));
			bird.GetComponent<Obstacle>().Type = ObstacleType.Bird;
			bird.transform.localPosition = new Vector3(SectionWidth / 2, 2, 0);
			bird.GetComponent<LinearTranslation>().translation = new GameObjectTranslation { From = new Vector3(SectionWidth / 2, 2, 0), To = new Vector3(SectionWidth / 2, 12, 0), Period = 2 };
			Trigger(bird.transform.parent.gameObject, "BouncyHint", new Vector3(5, 4, 0), new Vector3(6, 8, 4), typeof(BouncyInGameTutorial));
			Cannon hold = Section(sections, "Hold", "Hold");
			hold.Rotation.ArbitraryDirections = new float[] { 15, 45 };
			hold.FireSpeed = 20 * (float)System.Math.Sqrt(2);
			hold.gameObject.AddComponent<CannonControl>();
			var holdTutorial = hold.gameObject.AddComponent<HoldTutorial>();
			holdTutorial.Cannon = hold;
			holdTutorial.MessageAnimationEnglish = Message(hold.gameObject, "MessageEnglish");
			holdTutorial.MessageAnimationLocalized = Message(hold.gameObject, "MessageLocalized");
			Section(sections, "Moving", "Moving").Translation = new GameObjectTranslation { From = new Vector3(-1.5f, 1.5f, 0), To = new Vector3(1.5f, -1.5f, 0), Period = 2 };
			GameObject easy = Section(sections, "Easy Hop", "Easy").transform.parent.gameObject;
			Trigger(easy, "DrillHint", new Vector3(4, 2, 0), new Vector3(8, 8, 4), typeof(HotHeadInGameTutorial));
			var wall = Child(easy, "Wall", typeof(BoxCollider), typeof(Obstacle), typeof(DrillHeadTutorialObstacle));
			wall.transform.localPosition = new Vector3(SectionWidth / 2, -12, 0);
			wall.GetComponent<BoxCollider>().size = new Vector3(1, 4, 4);
			wall.GetComponent<DrillHeadTutorialObstacle>().DrillHeadPosition = new Vector3(SectionWidth / 2, 5, 0);
			Section(sections, "End", "End");
			// The level's music, which the runner wakes with the sections and plays once the loading screen is gone. A web build's
			// scenes come from bundles with their own copy of the mixer, which the runner joins to MainAudio's (AudioMixerFixer).
			GameObject music = Child(root, "Music", typeof(AudioSource), typeof(MusicPlayAfterLoading));
			music.SetActive(false);
			Assets.Music(music.GetComponent<AudioSource>(), scene + " Music", Engine.InPage ? new UnityEngine.Audio.AudioMixerGroup(new UnityEngine.Audio.AudioMixer { name = "MainMixer" }, "Master/Music") : Assets.MusicGroup());
			// Flying past the bird, the music is quieter.
			var quieter = Trigger(bird.transform.parent.gameObject, "MusicChange", new Vector3(SectionWidth / 2, 5, 0), new Vector3(4, 30, 4), typeof(MusicChangeTrigger)).GetComponent<MusicChangeTrigger>();
			quieter.Music = music.GetComponent<AudioSource>();
			quieter.Volume = 0.5f;
			Activate(root);
		}

		/// A trigger box at its place in a section, holding the component that acts on who enters it.
		static GameObject Trigger(GameObject section, string name, Vector3 position, Vector3 size, System.Type component)
		{
			GameObject go = Child(section, name, typeof(BoxCollider), component);
			go.transform.localPosition = position;
			var box = go.GetComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = size;
			return go;
		}

		/// The hold tutorial's message: its animation (blank clips) and its text.
		static Animation Message(GameObject parent, string name)
		{
			GameObject message = Child(parent, name, typeof(Animation));
			message.SetActive(false);
			Child(message, "HoldTutorial", typeof(TMPro.TextMeshPro), typeof(I2.Loc.Localize)).GetComponent<I2.Loc.Localize>().Term = "HoldToRotate";
			return message.GetComponent<Animation>();
		}

		/// A section: its start cannon (a safe start: the revive point; all but the end cannon show the tap prompt),
		/// its End one section width right, a floor under it (its playable bounds) and a boundary further down that kills
		/// who falls; an end section also holds the statue piece, a column over the last three units of the flight into
		/// it. It carries its Zone, as RunnerSection finds it when it wakes (the runner's check for a fall reads it). The
		/// scene's section stays a reference (CanCopyUsed false): every run takes clones made under the runner, which start
		/// with its ticker, as a section the scene wakes under its own root has none.
		static Cannon Section(GameObject sections, string name, string tag)
		{
			GameObject section = Child(sections, name, typeof(MeshRenderer), typeof(Zone));
			var cannon = Child(section, tag == "End" ? "EndCannon" : "Cannon", typeof(Cannon)).GetComponent<Cannon>();
			GameObject barrel = Child(cannon.gameObject, "Barrel", typeof(SphereCollider), typeof(CannonCollider), typeof(MeshRenderer));
			barrel.GetComponent<SphereCollider>().isTrigger = true;
			cannon.Rotation.Directions = new Direction[0];
			cannon.Rotation.ArbitraryDirections = new float[] { 45 };
			cannon.IsSafeStart = true;
			if (tag == "End") cannon.gameObject.AddComponent<RunnerEndCannon>();
			else cannon.gameObject.AddComponent<RunnerFireTutorial>();
			Transform end = Child(section, "End").transform;
			end.localPosition = new Vector3(SectionWidth, 0, 0);
			GameObject floor = Child(section, "Floor", typeof(BoxCollider));
			floor.transform.localPosition = new Vector3(SectionWidth / 2, -5, 0);
			floor.GetComponent<BoxCollider>().size = new Vector3(SectionWidth, 1, 4);
			GameObject boundary = Child(section, "Boundary", typeof(BoxCollider), typeof(Boundary));
			boundary.transform.localPosition = new Vector3(SectionWidth / 2, -30, 0);
			boundary.GetComponent<BoxCollider>().size = new Vector3(SectionWidth, 1, 4);
			if (tag == "End")
			{
				var piece = Trigger(section, "Piece", new Vector3(-3, 6, 0), new Vector3(2, 12, 4), typeof(PiecePlaceholder)).GetComponent<PiecePlaceholder>();
				piece.GrabSequence = Child(piece.gameObject, "GrabSequence", typeof(Flux.FSequence)).GetComponent<Flux.FSequence>();
				piece.GrabSequence.Length = 60;
			}
			var runnerSection = section.AddComponent<RunnerSection>();
			runnerSection.Start = cannon.transform;
			runnerSection.End = end;
			runnerSection.Tags = new[] { tag };
			runnerSection.PossibleEnds = new Transform[0];
			runnerSection.CanCopyUsed = false;
			return cannon;
		}
	}
}

// The start's "RunnerLevelsMenu" builder: the level map with its statues, level buttons, endless and event places and cameras.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Creates the whole menu in one pass: every object and field is wired and both button sets
	/// regenerated before the roots go to Scenes.Activate.
	/// </summary>
	public static class Menu
	{
		/// Statue s stands at x = s * StatueSpacing; the event levels at x = EventX; the endless pads at y = EndlessY.
		public const float StatueSpacing = 20, EventX = -30, EndlessY = 20;

		public static void Build()
		{
			// The shared roots from Scenes.Base come first; the preloader and menu roots are
			// appended so all of them are activated together in the last step.
			var roots = new List<GameObject>(Scenes.Base());
			roots.Add(Scenes.Root("LevelPreloader", typeof(LevelPreloader)));
			GameObject root = Scenes.Root("Menu");
			roots.Add(root);
			var menu = Scenes.Child(root, "RunnerMenu", typeof(RunnerMenu)).GetComponent<RunnerMenu>();

			menu.StatuesParent = Scenes.Child(root, "Statues");
			menu.LevelButtons = Scenes.Child(root, "LevelButtons", typeof(LevelButtons)).GetComponent<LevelButtons>();
			// The statue count also sets the end-game camera's x and the width of the adventure
			// camera box below.
			int count = RunnerLevels.Statues.Count;
			for (int s = 0; s < count; s++)
			{
				// Example: with three statues they stand at x = 0, 20 and 40.
				float x = s * StatueSpacing;
				var statue = Scenes.Child(menu.StatuesParent, Assets.StatueResource(s), typeof(RunnerStatue), typeof(BoxCollider), typeof(Animation));
				statue.transform.position = new Vector3(x, 2, 10);
				statue.GetComponent<BoxCollider>().size = new Vector3(4, 6, 4);
				statue.GetComponent<RunnerStatue>().MoveTransform = statue.transform;
				// Each level gets a part child named RunnerMenu.partNames[p], so partNames needs
				// as many entries as the longest statue's level list, or the index throws.
				List<RunnerLevel> levels = RunnerLevels.GetLevelsForStatue(s);
				for (int p = 0; p < levels.Count; p++)
				{
					Scenes.Child(statue, RunnerMenu.partNames[p], typeof(MeshFilter), typeof(MeshRenderer));
					// Buttons are centred under their statue, 1.6 apart: with four levels, p - 1.5
					// gives offsets -2.4, -0.8, 0.8 and 2.4. They take the level's own Index and
					// an empty resource.
					LevelButton(menu.LevelButtons, levels[p].Index, string.Empty, new Vector3(x + (p - (levels.Count - 1) / 2f) * 1.6f, -4, 0));
				}
				Scenes.Spot(statue, "CameraLevels", new Vector3(0, -2, -25));
				Scenes.Spot(statue, "CameraCloseup", new Vector3(0, 0, -8));
			}

			menu.EventLevelButtons = Scenes.Child(root, "EventLevelButtons", typeof(LevelButtons)).GetComponent<LevelButtons>();
			List<RunnerLevel> eventLevels = RunnerLevels.GetLevelsForResource(GameVars.CurrentEvent);
			// Event buttons are numbered by their place j in the event list, from 0, and carry the
			// event's resource name; no event levels means no buttons.
			for (int j = 0; j < eventLevels.Count; j++)
				LevelButton(menu.EventLevelButtons, j, GameVars.CurrentEvent, new Vector3(EventX + (j - (eventLevels.Count - 1) / 2f) * 1.6f, -4, 0));
			menu.EventCamera = Scenes.Spot(root, "EventCamera", new Vector3(EventX, 0, -15));
			menu.EventCamera2 = Scenes.Spot(root, "EventCamera2", new Vector3(EventX, 1, -15));

			menu.CameraEndless = Scenes.Spot(root, "CameraEndless", new Vector3(0, EndlessY, -15));
			menu.EndlessButtons = Scenes.Child(root, "EndlessButtons", typeof(EndlessButtonsView)).GetComponent<EndlessButtonsView>();
			menu.EndlessButtons.Follow = menu.CameraEndless.transform;
			// Runs before the next line reads CityButton to MinesButton and, in the loop, their
			// Locked, Unlocked, BeatToUnlockText and PadAnimation.
			Scenes.Fill(menu.EndlessButtons);
			EndlessButton[] pads = { menu.EndlessButtons.CityButton, menu.EndlessButtons.JunkButton, menu.EndlessButtons.RuinsButton, menu.EndlessButtons.MinesButton };
			// Paired by index with the pads above, so both arrays must keep the same order and
			// length.
			string[] endless = { "endlessCity.yaml", "endlessJunk.yaml", "endlessRuins.yaml", "endlessMines.yaml" };
			for (int i = 0; i < pads.Length; i++)
			{
				pads[i].Level = endless[i];
				// The pad (a view, shown with its parts): its locked parts (the hint to unlock it) and its art beside the button,
				// which is its unlocked part with the touch, so that a locked pad takes none.
				GameObject pad = Scenes.Child(menu.EndlessButtons.gameObject, pads[i].name.Replace("Button", "Pad"), typeof(Gui2View));
				// The four pads sit 3 apart at local x = -4.5, -1.5, 1.5 and 4.5, centred on
				// EndlessButtons.
				pad.transform.localPosition = new Vector3(-4.5f + i * 3, 0, 0);
				pads[i].transform.SetParent(pad.transform, false);
				pads[i].gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 0.2f);
				// The hint moves under Locked[0] before the Locked objects move, so it goes to the
				// pad with them; Locked must not be empty.
				pads[i].BeatToUnlockText.transform.SetParent(pads[i].Locked[0].transform, false);
				foreach (GameObject locked in pads[i].Locked) locked.transform.SetParent(pad.transform, false);
				pads[i].PadAnimation.transform.SetParent(pad.transform, false);
				// The old unlocked object goes at once; its slot then holds the button itself,
				// which already has the collider from above.
				Object.DestroyImmediate(pads[i].Unlocked[0]);
				pads[i].Unlocked[0] = pads[i].gameObject;
			}
			// Moves the whole pad row up to y = EndlessY, level with CameraEndless.
			menu.EndlessButtons.transform.position = new Vector3(0, EndlessY, 0);

			// Centred over the statue row: three statues give x = (2 * 20) / 2 = 20.
			menu.CameraEndGame = Scenes.Spot(root, "CameraEndGame", new Vector3((count - 1) * StatueSpacing / 2, 5, -40));
			menu.EndGameParticles = Scenes.Child(root, "EndGameParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();

			var camera = Scenes.Child(root, "RunnerMenuCamera", typeof(Camera), typeof(CameraHorizontalFov), typeof(RunnerMenuCamera));
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 0, -15);
			var menuCamera = camera.GetComponent<RunnerMenuCamera>();
			float width = (count - 1) * StatueSpacing;
			// With three statues the width is 40, so the box is centred at x = 20 and 70 wide, 15
			// beyond each end statue.
			menuCamera.BoundingBoxAdventure = Bounds(camera, "BoundingBoxAdventure", new Vector3(width / 2, 0, 50), new Vector3(width + 30, 20, 1));
			menuCamera.BoundingBoxEvents = Bounds(camera, "BoundingBoxEvents", new Vector3(EventX, 0, 50), new Vector3(30, 20, 1));

			Scenes.Child(root, "ResetTrigger", typeof(ResetTrigger), typeof(BoxCollider)).transform.position = new Vector3(0, 6, 10);
			var elder = Scenes.Child(root, "Elder", typeof(ElderTapTrigger), typeof(BoxCollider));
			elder.transform.position = new Vector3(-6, -1, 5);
			var intro = Scenes.Child(root, "ElderIntro", typeof(ElderIntro)).GetComponent<ElderIntro>();
			intro.Bubble = Scenes.Child(intro.gameObject, "Bubble", typeof(Gui2View)).GetComponent<Gui2View>();
			intro.Bubble.transform.position = new Vector3(0, 2, 6);
			intro.Text = Scenes.Child(intro.Bubble.gameObject, "Text", typeof(TMPro.TextMeshPro)).GetComponent<TMPro.TextMeshPro>();
			intro.NextButton = Scenes.Child(intro.Bubble.gameObject, "NextButton", typeof(Gui2Button), typeof(BoxCollider)).GetComponent<Gui2Button>();
			intro.NextButton.transform.position = new Vector3(0, 1.5f, 6);

			// The menu's music: an intro, then two clips in turn, once the loading screen is gone.
			var music = Scenes.Child(root, "Music", typeof(MusicPlayer)).GetComponent<MusicPlayer>();
			music.Queue = new[] { Assets.Clip("Menu Intro", 5) };
			music.Loop = new[] { Assets.Clip("Menu Loop 1"), Assets.Clip("Menu Loop 2") };
			music.Output = Assets.MusicGroup();

			// Regenerated only after every button exists, so each list takes in all of its
			// buttons.
			menu.LevelButtons.Regenerate();
			menu.EventLevelButtons.Regenerate();
			Scenes.Activate(roots.ToArray());
		}

		/// Level button "Level<index>": its state objects, its number, and a collider the menu camera's touches hit.
		static void LevelButton(LevelButtons parent, int index, string resource, Vector3 position)
		{
			// The name carries the index: a global level index for statue buttons, the place in
			// the event list for event buttons.
			var go = Scenes.Child(parent.gameObject, "Level" + index, typeof(Gui2LevelButton), typeof(BoxCollider));
			go.transform.position = position;
			go.GetComponent<BoxCollider>().size = new Vector3(1.2f, 1.2f, 0.2f);
			var button = go.GetComponent<Gui2LevelButton>();
			button.LevelIndex = index;
			button.LevelsResource = resource;
			Scenes.Fill(button);
			button.Current.AddComponent<Animation>();
			Scenes.Child(go, "Number", typeof(TMPro.TextMeshPro));
		}

		static Collider Bounds(GameObject camera, string name, Vector3 center, Vector3 size)
		{
			// The box goes under the camera's parent, so the camera must have one; here that
			// parent is the menu root.
			var go = Scenes.Child(camera.transform.parent.gameObject, name, typeof(BoxCollider));
			// Default Physics.Raycast masks skip the Ignore Raycast layer, so these large boxes
			// don't stop rays meant for the buttons.
			go.layer = LayerMask.NameToLayer("Ignore Raycast");
			go.transform.position = center;
			go.GetComponent<BoxCollider>().size = size;
			return go.GetComponent<BoxCollider>();
		}
	}
}

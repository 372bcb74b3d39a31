// The start's asset builders: the prefabs and data assets the code loads by name (Resources.Load), as blank placeholders.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

namespace Host
{
	public static class Assets
	{
		/// The sound ids the code plays by name (MainAudio.PlaySound/StopSound).
		public static readonly string[] Sounds = {
			"SFX Button", "SFX Combo", "SFX Dive", "SFX Grab Chest", "SFX HighStakes", "SFX Life Purchase", "SFX Map New Part",
			"SFX Purchase Coins", "SFX Revive", "SFX Settings IN", "SFX Settings OUT", "SFX Powerup DrillHead", "SFX Powerup Bounce",
			"Voices ELDER Idle", "GUI Lvl Forw", "GUI Lvl Back", "GUI PowerUp Forw", "GUI PowerUp Back", "GUI Coins Forw", "GUI Coins Back",
			"GUI Ballistics Equip", "GUI Dive Equip", "GUI SlowMo Equip", "GUI " + StoreManager.CoinDoubler + " Equip",
			"BatHit", "BulletBoyHit", "HelmetBrush", "TankExplosion", "Drilling", "CannonEndLevel", "End Lvl 3D Ambience Loop", "EndLevel Music Cue",
		};

		/// The mixer parameters the code sets.
		static readonly string[] mixerValues = { "masterVolume", "musicVolume", "sfxVolume", "gameVolume", "musicFadeVolume", "wallVolume", "ambienceVolume", "musicLowpass", "masterPitch", "preSlowMoPitch" };

		/// The exposed volumes (dB) on the way from each group of MainAudio's mixer to the speakers.
		static readonly Dictionary<string, string[]> groupVolumes = new Dictionary<string, string[]> {
			{ "Master/SFX", new[] { "masterVolume", "sfxVolume" } },
			{ "Master/Music", new[] { "masterVolume", "musicVolume", "musicFadeVolume" } },
		};

		public static readonly string[] CharacterIds = { "BulletBoy", "Turkey", "Pinguino" };

		public static void Register()
		{
			Engine.RegisterAsset("MainAudio", MainAudio);
			Engine.RegisterAsset("Characters", Characters);
			Engine.RegisterAsset("StatueMeshes", StatueMeshes);
		}

		public static string StatueResource(int statue) => "Statue" + (statue + 1);

		static Object MainAudio()
		{
			var go = new GameObject("MainAudio");
			var mixer = new AudioMixer { name = "MainMixer" };
			foreach (string value in mixerValues) mixer.SetFloat(value, 0f);
			var sfx = new AudioMixerGroup(mixer, "Master/SFX");
			new AudioMixerGroup(mixer, "Master/Music");
			go.AddComponent<MainAudio>().Mixer = mixer;
			foreach (string sound in Sounds) Scenes.Child(go, sound, typeof(MainAudioClips)).GetComponent<MainAudioClips>().Clips = Blank(sound, sfx);
			return go;
		}

		/// A blank clip of that length (music is 10 s, a queued intro 5 s).
		public static AudioClip Clip(string name, float length = 10) => new AudioClip { name = name, length = length };

		/// MainAudio's music group, whose volume is the music setting's.
		public static AudioMixerGroup MusicGroup() => Group("Master/Music");

		static AudioMixerGroup Group(string path) => ((GameObject)Resources.Load("MainAudio")).GetComponent<MainAudio>().Mixer.FindMatchingGroups(path)[0];

		/// Makes source a looping music source, through group.
		public static AudioSource Music(AudioSource source, string clip, AudioMixerGroup group)
		{
			source.clip = Clip(clip);
			source.loop = true;
			source.outputAudioMixerGroup = group;
			return source;
		}

		/// Whether the mixer silences what source plays: the volumes on its group's way add up to -80 dB or less.
		public static bool Muted(AudioSource source)
		{
			AudioMixerGroup group = source.outputAudioMixerGroup;
			float sum = 0;
			if (group != null && groupVolumes.TryGetValue(group.name, out string[] volumes))
				foreach (string volume in volumes) sum += group.audioMixer.GetFloat(volume, out float db) ? db : 0;
			return sum <= -80;
		}

		/// A sound's variations: one blank clip of a second.
		public static MainAudioClips.ClipVariation[] Blank(string name, AudioMixerGroup group = null)
		{
			return new[] { new MainAudioClips.ClipVariation { Group = group, Clip = Clip(name, 1) } };
		}

		static Object Characters()
		{
			var characters = ScriptableObject.CreateInstance<Characters>();
			characters.List = CharacterIds.Select(id => new Characters.CharacterDef { Id = id, Prefab = Character(id) }).ToArray();
			return characters;
		}

		static GameObject Character(string id)
		{
			var go = new GameObject(id);
			var character = go.AddComponent<Character>();
			character.Purchasable = id == "Turkey";
			character.CharacterSelectionPrefab = new GameObject(id + "Selection");
			character.StartAnimationPrefab = new GameObject(id + "StartAnimation");
			character.RagdollPrefab = new GameObject(id + "Ragdoll");
			Scenes.Fill(character);
			// The model's clips (Idle, Fly, Fall, Dive...), which the character plays and waits for.
			character.Mesh.AddComponent<Animation>();
			// The ballistics laser's beam and its end, which BallisticsAbility looks up by name.
			Scenes.Child(character.Gear.BallisticsLaser, "LaserBeam", typeof(MeshRenderer));
			Scenes.Child(character.Gear.BallisticsLaser, "BoneBallistics2");
			// The character's cheer and ouch, through the sound setting's group as MainAudio's sounds.
			AudioMixerGroup sfx = Group("Master/SFX");
			foreach (MainAudioClips clips in go.GetComponentsInChildren<MainAudioClips>(true)) clips.Clips = Blank(clips.name, sfx);
			return go;
		}

		static Object StatueMeshes()
		{
			var meshes = ScriptableObject.CreateInstance<StatueMeshes>();
			for (int s = 0; s < RunnerLevels.Statues.Count; s++)
			{
				int statue = s;
				Engine.RegisterAsset(StatueResource(statue), () => Statue(statue));
			}
			meshes.Statues = RunnerLevels.Statues.Select((levels, s) => new StatueMeshes.Statue {
				Resource = StatueResource(s),
				PartNames = levels.Select((level, p) => I2.Loc.LocalizationManager.GetTermTranslation("Statue" + (s + 1) + "Part" + (p + 1))).ToArray(),
			}).ToArray();
			return meshes;
		}

		/// A statue prefab: one blank mesh part per level of that statue.
		static Object Statue(int statue)
		{
			var go = new GameObject(StatueResource(statue));
			for (int p = 0; p < RunnerLevels.Statues[statue].Count; p++) Scenes.Child(go, "Part" + (p + 1), typeof(MeshFilter), typeof(MeshRenderer));
			return go;
		}
	}
}

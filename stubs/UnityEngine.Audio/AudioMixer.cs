// Stands in for UnityEngine.Audio.AudioMixer and AudioMixerGroup: exposed parameters kept by name, groups found by name; nothing mixed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		internal readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

		public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
		public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);

		public AudioMixerGroup[] FindMatchingGroups(string subPath) => groups.Where(g => g.name.Contains(subPath)).ToArray();
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; }

		// For the host's builders: a group of mixer named name.
		public AudioMixerGroup(AudioMixer mixer, string name)
		{
			audioMixer = mixer;
			this.name = name;
			mixer.groups.Add(this);
		}
	}
}

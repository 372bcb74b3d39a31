/*
 * Moves AudioSources onto matching groups of MainAudio's mixer. Start does this for its own object
 * and all children, inactive ones included, and OnEnable can play the object's own source.
 */
using UnityEngine;

public class AudioMixerFixer : MonoBehaviour
{
	public bool PlayOnStart;

	private void Start()
	{
		FixAudioMixer( gameObject );
	}

	private void OnEnable()
	{
		if( PlayOnStart )
		{
			GetComponent<AudioSource>().Play();
		}
	}

	public static void FixAudioMixer( GameObject root )
	{
		foreach( AudioSource source in root.GetComponentsInChildren<AudioSource>(true) )
		{
			if( source.outputAudioMixerGroup == null )
			{
				continue;
			}
			if( source.outputAudioMixerGroup.audioMixer == SingletonMonoBehaviour<MainAudio>.Instance.Mixer )
			{
				continue;
			}

			// Sources routed to some other mixer move to the first MainAudio group found by their
			// old group's name. If nothing matches, they keep their old group.
			var groups = SingletonMonoBehaviour<MainAudio>.Instance.Mixer.FindMatchingGroups( source.outputAudioMixerGroup.name );
			if( groups.Length > 0 )
			{
				source.outputAudioMixerGroup = groups[0];
			}
		}
	}
}

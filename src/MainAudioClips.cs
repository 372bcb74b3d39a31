/*
 * A named set of clip variations played through a pool of Voices AudioSources added in Start. Each
 * PlaySound takes the next variation in turn and the first idle source. If all sources are busy,
 * it takes the one with the longest playback time.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MainAudioClips : MonoBehaviour
{
	[System.Serializable]
	public class ClipVariation
	{
		public AudioMixerGroup Group;
		public AudioClip Clip;
		public bool Loop;
	}

	public int Voices = 1;

	public ClipVariation[] Clips;

	private int nextVariation;

	private AudioSource[] sources;

	void Start()
	{
		sources = new AudioSource[Voices];
		for( int i = 0; i < sources.Length; i++ )
		{
			sources[i] = gameObject.AddComponent<AudioSource>();
			sources[i].playOnAwake = false;
		}
	}

	public AudioSource PlaySound()
	{
		if( Clips.Length == 0 )
		{
			Debug.LogError( "MainAudioClips " + name + " has no clips" );
			return null;
		}

		var variation = Clips[nextVariation];
		// Variations rotate: with 3 clips, calls use 0, 1, 2, 0.
		nextVariation = (nextVariation + 1) % Clips.Length;

		AudioSource source = null;
		float maxTime = 0f;
		for( int i = 0; i < sources.Length; i++ )
		{
			if( !sources[i].isPlaying )
			{
				source = sources[i];
				break;
			}
			else if( sources[i].time >= maxTime )
			{
				source = sources[i];
				maxTime = sources[i].time;
			}
		}

		if( source == null )
		{
			Debug.LogError( "No AudioSource in MainAudioClips " + name );
			return null;
		}

		source.Stop();
		source.outputAudioMixerGroup = variation.Group;
		source.clip = variation.Clip;
		source.loop = variation.Loop;
		source.Play();
		return source;
	}

	public void StopSound()
	{
		for( int i = 0; i < sources.Length; i++ )
		{
			sources[i].Stop();
		}
	}
}

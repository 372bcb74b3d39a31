/*
 * Persistent audio hub that owns the AudioMixer and a name-to-clip-set dictionary built from its
 * child MainAudioClips. The static PlaySound and StopSound forward by name, logging when the
 * instance or name is missing. FadeIn and FadeOut run ticker coroutines that move an exposed
 * parameter between -80 and 0 over game time. Pitch drives two mixer parameters together, and
 * FadePitch eases it over real time. UnloadAudioData and LoadAudioData mute or unmute master
 * volume and drop or reload clip data.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;

public class MainAudio : AutoDestroySingleton<MainAudio>
{
	[HideInInspector]
	public Dictionary<string,MainAudioClips> Clips = new Dictionary<string,MainAudioClips>();
	public AudioMixer Mixer;

	private float pitch = 1f;
	private IEnumerator fadePitchCoroutine;

	protected override void Awake()
	{
		base.Awake();

		// Only the object registered as the singleton is kept across scene loads.
		if( SingletonMonoBehaviour<MainAudio>.Instance == this )
		{
			DontDestroyOnLoad( this );
		}
	}

	protected override void Start()
	{
		base.Start();

		foreach( Transform child in transform )
		{
			var clip = child.GetComponent<MainAudioClips>();
			if( clip )
			{
				// Keys are child GameObject names. Dictionary.Add throws on a duplicate name.
				Clips.Add( clip.name, clip );
			}
		}
		// Also sets masterVolume to 0, so startup begins unmuted.
		LoadAudioData();
	}

	public static AudioSource PlaySound( string sound )
	{
		if( !SingletonMonoBehaviour<MainAudio>.HasInstance() )
		{
			Debug.LogError( "PlaySound with no MainAudio instance" );
			return null;
		}
		return SingletonMonoBehaviour<MainAudio>.Instance.PlaySoundInstance( sound );
	}

	private AudioSource PlaySoundInstance( string sound )
	{
		MainAudioClips clip;
		if( Clips.TryGetValue( sound, out clip ) )
		{
			return clip.PlaySound();
		}
		else
		{
			Debug.LogError( "Clip " + sound + " not found in MainAudio" );
			return null;
		}
	}

	public static void StopSound( string sound )
	{
		if( !SingletonMonoBehaviour<MainAudio>.HasInstance() )
		{
			Debug.LogError( "StopSound with no MainAudio instance" );
			return;
		}
		SingletonMonoBehaviour<MainAudio>.Instance.StopSoundInstance( sound );
	}

	private void StopSoundInstance( string sound )
	{
		MainAudioClips clip;
		if( Clips.TryGetValue( sound, out clip ) )
		{
			clip.StopSound();
		}
		else
		{
			Debug.LogError( "Clip " + sound + " not found in MainAudio" );
			return;
		}
	}

	/// <summary>
	/// parameter names an exposed mixer parameter. It goes from -80 up to 0 over duration seconds of
	/// game time.
	/// </summary>
	public static void FadeIn( string parameter, float duration = 0.3f, Action onFinish = null )
	{
		if( !SingletonMonoBehaviour<MainAudio>.HasInstance() )
		{
			return;
		}
		SingletonMonoBehaviour<MainAudio>.Instance.GlobalTicker.Run( SingletonMonoBehaviour<MainAudio>.Instance.FadeCoroutine( parameter, -80f, 0f, duration, onFinish ) );
	}

	public static void FadeOut( string parameter, float duration = 0.3f, Action onFinish = null )
	{
		if( !SingletonMonoBehaviour<MainAudio>.HasInstance() )
		{
			return;
		}
		SingletonMonoBehaviour<MainAudio>.Instance.GlobalTicker.Run( SingletonMonoBehaviour<MainAudio>.Instance.FadeCoroutine( parameter, 0f, -80f, duration, onFinish ) );
	}

	private IEnumerator FadeCoroutine( string name, float from, float to, float duration, Action onFinish )
	{
		// The start value is applied at once. With duration 0.3, FadeIn reads -40 after 0.15 s.
		// The loop is skipped for a zero duration, and the exact end value is set before onFinish
		// runs.
		Mixer.SetFloat( name, from );
		float startTime = GameTime.FixedTime;
		while( GameTime.FixedTime - startTime < duration )
		{
			float t = (GameTime.FixedTime - startTime) / duration;
			Mixer.SetFloat( name, Mathf.Lerp( from, to, t ));
			yield return TickerWait.ForUpdate();
		}
		Mixer.SetFloat( name, to );
		if( onFinish != null )
		{
			onFinish();
		}
		yield break;
	}

	public float Pitch
	{
		get { return pitch; }
		set {
			pitch = value;
			Mixer.SetFloat( "masterPitch", pitch );
			// The second parameter gets the inverse, e.g. pitch 0.5 sets preSlowMoPitch to 2.
			Mixer.SetFloat( "preSlowMoPitch", 1f / pitch );
		}
	}

	public void FadePitch( float target, float length )
	{
		// The previous pitch fade is halted first, so two fades never write Pitch together.
		HaltCoroutine( fadePitchCoroutine );
		if( !SingletonMonoBehaviour<MainAudio>.HasInstance() )
		{
			return;
		}
		RunCoroutine( fadePitchCoroutine = FadePitchCoroutine( target, length ));
	}

	private IEnumerator FadePitchCoroutine( float target, float length )
	{
		// Timed with realtimeSinceStartup rather than GameTime, so the fade length follows
		// wall-clock time.
		float startTime = Time.realtimeSinceStartup;
		float startPitch = Pitch;
		while( Time.realtimeSinceStartup - startTime < length )
		{
			float t = Time.realtimeSinceStartup - startTime;
			// Eases elapsed time into 0..1. Halfway through, t is 0.5.
			t = Tween.CubicEaseInOut( t, 0, 1, length );
			Pitch = Mathf.Lerp( startPitch, target, t );
			yield return TickerWait.ForUpdate();
		}
		Pitch = target;
	}

	public void UnloadAudioData()
	{
		// Master is muted at -100 before clips are unloaded. Preloaded clips are only logged.
		Mixer.SetFloat( "masterVolume", -100 );
		foreach( var clip in Clips.Values )
		{
			foreach( var variation in clip.Clips )
			{
				if( variation.Clip.preloadAudioData )
				{
					Debug.Log( "Can't unload audio data for " + variation.Clip.name + " because it's preloaded" );
				}
				else
				{
					variation.Clip.UnloadAudioData();
				}
			}
		}
	}

	public void LoadAudioData()
	{
		Mixer.SetFloat( "masterVolume", 0 );
		foreach( var clip in Clips.Values )
		{
			foreach( var variation in clip.Clips )
			{
				variation.Clip.LoadAudioData();
			}
		}
	}
}

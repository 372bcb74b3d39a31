// Stands in for UnityEngine.AudioSource, AudioClip and AudioSettings: playback as a clock on the simulated DSP time, nothing heard.
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
		public bool preloadAudioData { get; set; } = true;

		public bool LoadAudioData() => true;
		public bool UnloadAudioData() => true;
	}

	public static class AudioSettings
	{
		public static double dspTime => Time.realtimeSinceStartup;
	}

	public class AudioSource : Behaviour
	{
		[System.NonSerialized] bool playing;
		[System.NonSerialized] double start, last, oneShotEnd;
		[System.NonSerialized] int playFrame, seenFrame = -2;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public bool isPlaying => playing || AudioSettings.dspTime < oneShotEnd;

		public void Play() => PlayScheduled(AudioSettings.dspTime);

		public void PlayScheduled(double dspStart)
		{
			if (clip == null) return;
			playing = true;
			time = 0f;
			start = last = dspStart;
			playFrame = Time.frameCount;
		}

		public void Stop() { playing = false; time = 0f; oneShotEnd = 0; }

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null) oneShotEnd = System.Math.Max(oneShotEnd, AudioSettings.dspTime + clip.length);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			if (clip == null) return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.Play();
			Destroy(go, clip.length);
		}

		// Plays on enable when playOnAwake is set (seen the first frame it is live again).
		internal override void OnEngineUpdate(float dt)
		{
			if (seenFrame < Time.frameCount - 1 && playOnAwake && !playing) Play();
			seenFrame = Time.frameCount;
			if (!playing) return;
			double now = AudioSettings.dspTime;
			if (now < start) return;
			time += (float)(now - System.Math.Max(last, start)) * pitch;
			last = now;
			float len = clip != null ? clip.length : 0f;
			if (loop && len > 0f) time %= len;
			else if (!loop && time >= len && Time.frameCount > playFrame) { playing = false; time = 0f; }
		}
	}
}

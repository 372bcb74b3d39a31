/*
 * While BulletBoy is inside the trigger, sets Music to this volume and pitch, saving the prior
 * values on entry and restoring them on exit. A missing Music source turns off both.
 */
using UnityEngine;

public class MusicChangeTrigger : BaseMonoBehaviour
{
	public AudioSource Music;
	public float Volume = 1.0f;
	public float Pitch = 1.0f;
	
	private float previousVolume;
	private float previousPitch;
	
	void OnTriggerEnter(Collider other)
	{
		if (Music && Cannoneer.FromCollider(other) == BulletBoy)
		{
			previousVolume = Music.volume;
			previousPitch = Music.pitch;
			Music.volume = Volume;
			Music.pitch = Pitch;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (Music && Cannoneer.FromCollider(other) == BulletBoy)
		{
			Music.volume = previousVolume;
			Music.pitch = previousPitch;
		}
	}
}

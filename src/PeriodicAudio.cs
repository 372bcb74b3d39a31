/*
 * Restarts the AudioSource each time game time, shifted by Offset, passes a Period boundary.
 */
using UnityEngine;

public class PeriodicAudio : BaseMonoBehaviour
{
	public float Period = 1f;
	public float Offset = 0f;
	private float nextPeriod;

	public override void CheckpointReset()
	{
		base.CheckpointReset();
		// With Period 1 and FixedTime 3.4, this gives 3, then the loop advances it to 4.
		nextPeriod = GameTime.FixedTime - GameTime.FixedTime % Period;
		while( GameTime.FixedTime > nextPeriod )
		{
			nextPeriod += Period;
		}
	}

	void Update()
	{
		if( GameTime.FixedTime - Offset >= nextPeriod )
		{
			GetComponent<AudioSource>().Stop();
			GetComponent<AudioSource>().Play();
			nextPeriod += Period;
		}
	}
}

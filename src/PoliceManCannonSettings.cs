/*
 * Per-cannon values that PoliceMan.FireWhenReady reads to decide when to fire.
 */
using UnityEngine;

public class PoliceManCannonSettings : MonoBehaviour
{
	public Cannon WatchCannon;
	public bool WatchCannonMustFire;
	public bool TakeDifferentPath;
	public float[] FireDirections;
}

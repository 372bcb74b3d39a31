/*
 * Per-cannon autopilot settings. AutoBulletBoy uses Doors first, then Target, then FireTimes
 * windows.
 */
using UnityEngine;

public class AutoBulletBoyConfig : MonoBehaviour
{
	[System.Serializable]
	public class FireTime
	{
		public float Period;
		public float PeriodOffset;
		public float StarTime;
		public float EndTime;
	}

	public Transform Target;
	public FireTime[] FireTimes;
	public DoubleDoor Doors;
}

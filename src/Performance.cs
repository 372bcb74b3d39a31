/*
 * Counts a device as slow when it reports under 900 MB of system memory.
 */
using UnityEngine;

public static class Performance {

	public static bool IsSlowDevice { 
		get { return LowMemoryDevice; }
	}
	
	public static bool LowMemoryDevice { 
		get { return SystemInfo.systemMemorySize < 900; } 
	}
}

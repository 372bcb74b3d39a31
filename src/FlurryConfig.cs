/*
 * Lazily shared instance whose setters ignore their arguments and log an unsupported-platform
 * message.
 */
using UnityEngine;

public class FlurryConfig {	
	static FlurryConfig mInstance;

	public FlurryConfig() { 
		// The constructor logs as well, so the first read of Instance also writes this message.
		Debug.Log("Unsupported Platform");
	}

	public static FlurryConfig Instance {
		get {
			if (mInstance == null) {
				mInstance = new FlurryConfig();
			}

			return mInstance;
		}
	}

	public void setApiKey(string key) {
		Debug.Log("Unsupported Platform");
	}

	public void setAdSpace(string adSpace) {
		Debug.Log("Unsupported Platform");
	}
}

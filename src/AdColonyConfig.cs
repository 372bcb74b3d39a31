/*
 * One lazily created shared instance whose setters only log an unsupported-platform message and
 * keep nothing.
 */
using UnityEngine;

public class AdColonyConfig  {
	static AdColonyConfig mInstance;

	public AdColonyConfig() {
	}
	
	public static AdColonyConfig Instance {
		get {
			// Created on first read, then reused by every later call.
			if (mInstance == null) {
				mInstance = new AdColonyConfig();
			}
			return mInstance;
		}
	}

	public void setZoneID(string zoneId)
	{
		Debug.Log("Unsupported platform");
	}
	
	public void setAppId(string appId)
	{
		Debug.Log("Unsupported platform");
	}

	public void setClientOptions(string clientOptions)
	{
		Debug.Log("Unsupported platform");
	}
}

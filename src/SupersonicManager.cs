// Stand-in for the project's ads wrapper: no ad network here, so no video or interstitial is ever available.
using System.Collections;
using UnityEngine;

public class SupersonicManager : SingletonMonoBehaviour<SupersonicManager>
{
	public bool GotReward;

	public bool VRAvailable { get { return false; } }
	public bool ISAvailable { get { return false; } }

	public IEnumerator ShowVideo()
	{
		GotReward = false;
		Debug.Log("Ads: no video available");
		yield break;
	}

	public IEnumerator ShowInterstitial()
	{
		Debug.Log("Ads: no interstitial available");
		yield break;
	}
}

// Stand-in for the project's Google Play wrapper: the service is absent, so nobody signs in.
using UnityEngine;

public static class GooglePlayServices
{
	public static void Login(System.Action onLoggedIn)
	{
		Debug.Log("Google Play: sign-in is not available here");
	}

	public static void ShowAchievements()
	{
		Debug.Log("Google Play: achievements are not available here");
	}
}

// Stand-in for the project's social helper: there is no Facebook page to open here.
using UnityEngine;

public static class SocialStuff
{
	public static void FacebookLike()
	{
		Debug.Log("Facebook: liking is not available here");
	}
}

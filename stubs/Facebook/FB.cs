// Stand-in for the Facebook SDK (FB, FBResult): nobody signed in; it comes up only to hand over the link the game was opened with.
namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);
}

public static class FB
{
	/// <summary>The link the player opened the game with (the host's --deep-link); null: none, and the SDK is never initialised.</summary>
	public static string DeepLink;

	public static bool IsInitialized { get { return DeepLink != null; } }
	public static string UserId { get { return null; } }

	public static void GetDeepLink(Facebook.FacebookDelegate callback)
	{
		if (DeepLink != null) callback(new FBResult { Text = DeepLink });
	}
}

public class FBResult
{
	public string Text { get; internal set; }
}

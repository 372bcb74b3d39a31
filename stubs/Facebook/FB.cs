// Stand-in for the Facebook SDK (FB, FBResult): never initialised, nobody signed in, no deep link.
namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);
}

public static class FB
{
	public static bool IsInitialized { get { return false; } }
	public static string UserId { get { return null; } }

	public static void GetDeepLink(Facebook.FacebookDelegate callback) {}
}

public class FBResult
{
	public string Text { get; private set; }
}

/// <summary>
/// Holds the build label and bundle version strings as static fields.
/// </summary>
public static class Build
{
	public static string VersionString = "16 2015-12-15T13:17:38 ae7b588";
	public static string BundleVersion = "16";
}

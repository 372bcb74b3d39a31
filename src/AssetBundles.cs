/*
 * Lists asset bundle names per platform in three static classes for iOS, web player and Android.
 * Each holds four entries, and the same bundle sits at the same index in all three.
 */
using UnityEngine;

public static class AssetBundlesiOS {
	/// <summary>
	/// The arrays are public and can be changed, so code that reads them by index depends on the
	/// order staying the same on every platform.
	/// </summary>
	public static string[] Bundles = new string[]{
		"runnercitychristmas_d915f288283b93cfc7a05f5e000e4c4e.default",
		"runnerindustrial_1cc992f4e85f75139af1cd9df5cfa721.default",
		"runnermines_33bc5a5f617b42cce2a6a984fc73a2b1.default",
		"runnerruins_f3440009dccc7f73efe9dc7cb769b376.default"};
}

public static class AssetBundlesWebPlayer {
	public static string[] Bundles = new string[]{
		"runnercitychristmas_0183b3315817686c62601dae166717f3.default",
		"runnerindustrial_f836e9a37fd098ff99a152ceb5f8e8a1.default",
		"runnermines_f3a36ed709e6981a620298e84f63107b.default",
		"runnerruins_8645da53e4f270583faaf442f9ff9a26.default"};
}


public static class AssetBundlesAndroid {
	public static string[] Bundles = new string[]{
		"runnercitychristmas_964fef16b3038ba9e459ee3672ffc84f.default",
		"runnerindustrial_4e873e0418dbe8e47d26d55cbe6a1762.default",
		"runnermines_9d359384f33fd4195092a3ccb12a26e0.default",
		"runnerruins_b1de15fab3a72cc1187bea28621ad173.default"};
}

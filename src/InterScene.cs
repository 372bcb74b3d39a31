/*
 * Forces a garbage collection and unloads unused assets, then loads the scene named by the static
 * NextLevel.
 */
using UnityEngine;
using System;

public class InterScene : MonoBehaviour {

    public static string NextLevel;

	void Start () {
        GC.Collect();
        Resources.UnloadUnusedAssets();
        Application.LoadLevel(NextLevel);
	}
}

/*
 * On the OS X web player, depth-clearing cameras are switched to clear nothing and get a manual
 * depth-only clear before each render.
 */
using UnityEngine;

using System.Collections.Generic;

public class WebPlayerClearDepth : MonoBehaviour {

	private HashSet<Camera> cameras = new HashSet<Camera>();

	void Start() {
		if (Application.platform == RuntimePlatform.OSXWebPlayer) {
			Camera.onPreRender += onPreRender;
		}
	}

	void OnDestroy() {
		Camera.onPreRender -= onPreRender;
	}

	void onPreRender(Camera camera) {
		if (camera.clearFlags == CameraClearFlags.Depth) {
			camera.clearFlags = CameraClearFlags.Nothing;
			// Kept here because the flag no longer reads Depth on later frames.
			cameras.Add(camera);
		}
		if (cameras.Contains(camera)) {
			GL.Clear(true, false, Color.black);
		}
	}
}

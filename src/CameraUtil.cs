/*
 * Coroutines that move a camera between two reference cameras over a given time, eased with
 * CubicEaseInOut and paced by GameTime.FixedTime, plus a random positional shake. Each yields
 * TickerWait.ForUpdate per step, and the moves snap to the exact end pose when time runs out.
 * DollyZoom also blends the horizontal FOV while moving the camera along z, so the visible
 * half-width at the dolly plane goes smoothly from the start value to the end value.
 */
using UnityEngine;
using System.Collections;

public class CameraUtil
{
	public static IEnumerator DollyZoom(Camera start, Camera end, Camera camera, float time, float dollyPlane)
	{
		float startFov = start.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView;
		float endFov = end.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView;
		var cameraFov = camera.GetComponent<CameraHorizontalFov>();
		var startTime = GameTime.FixedTime;
		var startPosition = start.transform.position;
		var startRotation = start.transform.rotation;
		var endPosition = end.transform.position;
		var endRotation = end.transform.rotation;
		// If start or end is the animated camera itself, its pose changes every step, so the
		// captured pose is used instead; otherwise the live transform is read each frame so a
		// moving reference camera is followed.
		var trackStart = start != camera;
		var trackEnd = end != camera;

		// Keep the matrix the same at the dolly plane
		var startWidth = (dollyPlane - start.transform.position.z) * Mathf.Tan(startFov * Mathf.Deg2Rad / 2);
		// Half-width visible at z = dollyPlane is distance times tan(fov/2); e.g. distance 10 with
		// fov 90 gives 10 * tan(45°) = 10.
		var endWidth = (dollyPlane - end.transform.position.z) * Mathf.Tan(endFov * Mathf.Deg2Rad / 2);

		// If time is zero or negative the loop never runs and the camera snaps straight to the end
		// pose.
		while (GameTime.FixedTime - startTime < time)
		{
			var t = (GameTime.FixedTime - startTime) / time;
			t = Tween.CubicEaseInOut(t, 0, 1, 1);

			// Update camera position and orientation
			cameraFov.HorizontalFieldOfView = Mathf.Lerp(startFov, endFov, t);
			var width = Mathf.Lerp(startWidth, endWidth, t);
			var pos = Vector3.Lerp(trackStart ? start.transform.position : startPosition, trackEnd ? end.transform.position : endPosition, t);
			// Inverts the width formula so z sits where the current fov shows exactly the lerped
			// width; x and y keep the lerped values from the line above.
			pos.z = dollyPlane - width / Mathf.Tan(cameraFov.HorizontalFieldOfView * Mathf.Deg2Rad / 2);
			camera.transform.position = pos;
			camera.transform.rotation = Quaternion.Slerp(trackStart ? start.transform.rotation : startRotation, trackEnd ? end.transform.rotation : endRotation, t);
			yield return TickerWait.ForUpdate();
		}
		camera.transform.position = end.transform.position;
		camera.transform.rotation = end.transform.rotation;
		cameraFov.HorizontalFieldOfView = endFov;
	}

	/// <summary>
	/// Same path as DollyZoom without the FOV and width handling: position is lerped and rotation
	/// slerped on the eased t.
	/// </summary>
	public static IEnumerator Interpolate(Camera start, Camera end, Camera camera, float time)
	{
		var startTime = GameTime.FixedTime;
		var startPosition = start.transform.position;
		var startRotation = start.transform.rotation;
		var endPosition = end.transform.position;
		var endRotation = end.transform.rotation;
		var trackStart = start != camera;
		var trackEnd = end != camera;

		while (GameTime.FixedTime - startTime < time)
		{
			var t = (GameTime.FixedTime - startTime) / time;
			t = Tween.CubicEaseInOut(t, 0, 1, 1);

			// Update camera position and orientation
			var pos = Vector3.Lerp(trackStart ? start.transform.position : startPosition, trackEnd ? end.transform.position : endPosition, t);
			camera.transform.position = pos;
			camera.transform.rotation = Quaternion.Slerp(trackStart ? start.transform.rotation : startRotation, trackEnd ? end.transform.rotation : endRotation, t);
			yield return TickerWait.ForUpdate();
		}
		camera.transform.position = end.transform.position;
		camera.transform.rotation = end.transform.rotation;
	}

	public static IEnumerator ShakeCamera(Transform camera, float time, float strength)
	{
		// Each axis offset is uniform in [-strength/2, strength/2) around the captured start
		// position.
		var random = new System.Random();
		var startTime = GameTime.FixedTime;
		var startPosition = camera.position;
		// A negative time makes this loop endless, so only stopping the coroutine ends the shake.
		while (time < 0.0f || GameTime.FixedTime - startTime < time)
		{
			camera.position = startPosition + new Vector3(
				(float)random.NextDouble() * strength - strength / 2,
				(float)random.NextDouble() * strength - strength / 2,
				(float)random.NextDouble() * strength - strength / 2);

			yield return TickerWait.ForUpdate();
		}

		camera.position = startPosition;
	}
}

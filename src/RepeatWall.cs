/*
 * Keeps two stacked wall pieces with the camera as it moves up or down, snapping one to the band
 * the camera is in and the other to the band above. Start records the first child's position and
 * the vertical gap between the first two children. Update recomputes the band index from the
 * camera height every frame.
 */
using UnityEngine;

public class RepeatWall : MonoBehaviour {
	Transform part1;
	Transform part2;
	Vector3 origin;
	float distance;
	Camera mainCamera;

	void Start () {
		part1 = transform.GetChild(0);
		part2 = transform.GetChild(1);
		origin = part1.position;
		distance = part2.position.y - part1.position.y;
	}
	
	void Update () {
		if (mainCamera == null)
			mainCamera = Camera.main;
		if (mainCamera == null)
			return;

		// E.g. distance 10 and camera 25 above origin puts the pieces 20 and 30 above it.
		var partNumber = (int)Mathf.Floor((mainCamera.transform.position.y - origin.y) / distance);
		var pos1 = part1.transform.position;
		pos1.y = origin.y + partNumber * distance;
		part1.transform.position = pos1;

		var pos2 = part2.transform.position;
		pos2.y = origin.y + (partNumber + 1) * distance;
		part2.transform.position = pos2;
	}
}

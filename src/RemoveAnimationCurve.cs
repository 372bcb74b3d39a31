/*
 * Removes this object's local position, rotation and scale curves from a named clip on the nearest
 * ancestor Animation, so that clip no longer moves this transform.
 */
using UnityEngine;

public class RemoveAnimationCurve : MonoBehaviour {
	public string ClipName;

	void Start () {
		var animation = GetComponentInParent<Animation>();
		if (animation == null)
			return;
		var clip = animation.GetClip(ClipName);
		if (clip == null)
			return;
		var path = name;

		var parent = transform.parent;
		// Builds the path relative to the Animation's object; with the Animation on A and this
		// object at A/B/C, the path is B/C.
		while (parent != null && parent.GetComponent<Animation>() != animation) {
			path = parent.name + "/" + path;
			parent = parent.parent;
		}
		Debug.Log(path);

		clip.SetCurve(path, typeof(Transform), "m_LocalPosition", null);
		clip.SetCurve(path, typeof(Transform), "m_LocalRotation", null);
		clip.SetCurve(path, typeof(Transform), "m_LocalScale", null);
	}
}

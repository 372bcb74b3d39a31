using UnityEngine;

/// <summary>
/// Helpers on game objects and components: deep child search, animations, layers and flags.
/// </summary>
public static class GameObjectExtension {
	/// <summary>
	/// The first descendant with this name, depth first, or null.
	/// </summary>
	public static Component FindChild(this Component component, string name) {
		var t = component.transform;
		for (var i = 0; i < t.childCount; i++) {
			var child = t.GetChild(i);
			if (child.name == name) {
				return child;
			}
			var found = FindChild(child, name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Plays the clip from its start on anim, or else on the first Animation in the component's object or children.
	/// </summary>
	public static void PlayAnimation(this Component component, string clip, Animation anim = null) {
		if (anim == null) {
			anim = component.GetComponentInChildren<Animation>();
		}
		if (anim != null) {
			anim.Stop();
			anim.Play(clip);
		}
	}

	/// <summary>
	/// Rewinds the playing animation and shows its first pose at once.
	/// </summary>
	public static void ResetAnimation(this Component component) {
		var anim = component.GetComponentInChildren<Animation>();
		if (anim != null) {
			anim.Rewind();
			anim.Sample();
		}
	}

	public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component {
		var c = gameObject.GetComponent<T>();
		if (c == null) {
			c = gameObject.AddComponent<T>();
		}
		return c;
	}

	public static void SetLayerRecursive(this GameObject gameObject, int layer) {
		gameObject.layer = layer;
		foreach (Transform child in gameObject.transform) {
			child.gameObject.SetLayerRecursive(layer);
		}
	}

	public static void SetHideFlagsRecursive(this GameObject gameObject, HideFlags flags) {
		gameObject.hideFlags = flags;
		foreach (Transform child in gameObject.transform) {
			child.gameObject.SetHideFlagsRecursive(flags);
		}
	}
}

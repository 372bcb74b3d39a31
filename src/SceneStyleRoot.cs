using UnityEngine;

/// <summary>
/// Marks the objects under it as styled by Current; cloned sections get the style applied.
/// </summary>
public class SceneStyleRoot : MonoBehaviour {
	public SceneStyle Current;
}

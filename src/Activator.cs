using UnityEngine;

/// <summary>
/// Something besides the character that wakes the zones within distance of it.
/// </summary>
public class Activator {
	public float distance;
	public Transform transform;
}

/*
 * Sets the main camera's FocusCamera DefaultZ when any Cannoneer enters this trigger.
 */
using UnityEngine;

public class TweakCamera : MonoBehaviour
{
	public float DefaultZ;

	private void OnTriggerEnter(Collider collider)
	{
		if (Cannoneer.FromCollider(collider) != null)
		{
			Camera.main.GetComponent<FocusCamera>().DefaultZ = DefaultZ;
		}
	}
}

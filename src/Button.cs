/*
 * Any trigger entry plays "Down", but OnButtonPress is sent up the hierarchy only when the
 * entering collider has a Switcher.
 */
using UnityEngine;

public class Button : BaseMonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        this.PlayAnimation("Down");

        if (other.GetComponent<Switcher>())
		{
			this.SendMessageUpwards("OnButtonPress");
		}
    }
}

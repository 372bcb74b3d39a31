/*
 * Plays this object's AudioSource when the entering collider maps to BulletBoy.
 */
using UnityEngine;

public class AudioTrigger : BaseMonoBehaviour
{

    void OnTriggerEnter(Collider other)
    {
        if (Cannoneer.FromCollider(other) == BulletBoy)
        {
            GetComponent <AudioSource>().Play();
        }
    }
}

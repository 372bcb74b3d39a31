/*
 * When BulletBoy enters while in a cannon and not already dying, this exits that cannon first and
 * then calls Die with this trigger's tag and 0.1.
 */
using UnityEngine;

public class DieInCannonTrigger : BaseMonoBehaviour {

    void OnTriggerEnter(Collider  collider)
    {
        if (Cannoneer.FromCollider(collider)==BulletBoy && BulletBoy.CurrentCannon != null && !BulletBoy.IsDying)
        {
            BulletBoy.CurrentCannon.Exit ();
            BulletBoy.Die("DieInCannonTrigger", 0.1f);
        }
    }
}

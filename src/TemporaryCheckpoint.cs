/*
 * Whenever the Cannon on this object is entered, it becomes BulletBoy's temporary checkpoint.
 */
using UnityEngine;

public class TemporaryCheckpoint : BaseMonoBehaviour {

    protected override void Start () {
        base.Start();
        var cannon = GetComponent<Cannon>();
        if(cannon) {
            cannon.OnEnter += () => BulletBoy.TemporaryCheckpoint = cannon;
        }
	}

}

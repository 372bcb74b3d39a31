/*
 * When a checkpoint restarts at the cannon named StartTrajectory, adds the child Target collider
 * as a camera target, rewinds and replays the child animation and resets the focus camera. The
 * coroutine then waits until BulletBoy is in another cannon and then until he leaves it. Only then
 * does it remove the camera target.
 */
using System.Collections;
using UnityEngine;

public class StartTrajectoryTarget : BaseMonoBehaviour {
	
	Collider target;

	protected override void Start() {
		target = this.FindChild("Target").GetComponent<Collider>();
		base.Init();
	}

	public override void CheckpointReset() {
		base.CheckpointReset();
		if (this.BulletBoy.ActualStartCannon.name == "StartTrajectory") {
			this.BulletBoy.AddCameraTarget(target);
			RunCoroutine(WaitForFirstCannon());
			var anim = this.GetComponentInChildren<Animation>();
			if (anim != null) {
				foreach (AnimationState state in anim) {
					state.time = 0;
				}
				anim.Sample();
				anim.Play();
	
				var focusCamera = (FocusCamera)FindObjectOfType(typeof(FocusCamera));
				focusCamera.Reset();
			}
		}
	}
	
	IEnumerator WaitForFirstCannon() {
        while (this.BulletBoy.CurrentCannon == null || this.BulletBoy.CurrentCannon.name == "StartTrajectory") {
            yield return TickerWait.ForUpdate(TickerPriority.First);
		}
        while (this.BulletBoy.CurrentCannon != null) {
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }
        this.BulletBoy.RemoveCameraTarget(target);
    }
}

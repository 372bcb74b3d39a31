/*
 * Moves a spawned fish backward along CannonWaterPath at Speed per second from StartOffset,
 * hopping by Amplitude. The fish points up along the path's forward direction, and it is destroyed
 * on a checkpoint reset once started.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fish : BaseMonoBehaviour {

    public CannonWaterPath CannonWaterPath;

    public float StartOffset;

    public float Speed;
    public float StartTime;
    public float Amplitude;

    bool started;

	protected override void Start () {
        base.Start();
	    LocalTickerAdd(TickerPriority.Cannon, Tick);

        started = true;
        
        // An immediate Tick places the fish before its first frame is drawn.
        Tick();
	}
	
    public override void CheckpointReset() {
        base.CheckpointReset();
        if (started) {
            LocalTicker.Remove(Tick);
            Destroy(gameObject);
        }
    }

    void Tick() {
        var offset = StartOffset - Speed*(GameTime.FixedTime - StartTime);
        var pos = CannonWaterPath.PositionAtOffset(offset);

        var delta = JumpFunc(offset/3f) * Amplitude * Vector3.up;

        transform.position = pos + delta;
        transform.rotation = Quaternion.FromToRotation(Vector3.up, CannonWaterPath.ForwardAtOffset(offset));
    }


    /// <summary>
    /// Gives a hop for x from 0 to 2 (peak 1 at x=1) and zero from 2 to 2.5, so one cycle spans 7.5
    /// offset units. A negative x always clamps to 0.
    /// </summary>
    float JumpFunc(float x) {
        x       = x % 2.5f - 1f;
        return Mathf.Clamp(-x*x + 1f, 0, 1);
    }
}

/*
 * Drives a wall that, once StartMoving is called, advances along +x on each tick it registers at
 * BeforeCannon priority, keeping level with BulletBoy's height unless BulletBoy is dying or
 * falling. While the wall's right edge is on screen or BulletBoy is flying it moves at Speed,
 * scaled by SpeedMultiplier; otherwise it moves at InvisibleSpeed, so a wall left far behind
 * closes in quickly. Its audio grows louder as it comes into view. Rigidbodies entering its
 * trigger lose gravity and are held circling around it until CheckpointReset or MoveBack clears
 * them, and MoveBack also puts the wall MaxDistance behind BulletBoy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MovingWall : BaseMonoBehaviour {

    public float SpeedMultiplier = 1;
    public float Speed = 3;
	public float MaxDistance = 20;
	public float VisibleWidth = 9.5f;
	public float InvisibleSpeed = 40;

    bool started;
    FocusCamera focusCamera;
    AudioSource audioSource;
    List<Rigidbody> suckedObjects = new List<Rigidbody>();

    public override void Init() {
        base.Init();

        audioSource = GetComponent<AudioSource>();
        focusCamera = FocusCamera.Instance;
        LocalTickerAdd( TickerPriority.BeforeCannon, Tick );
    }

    private void Tick() {
        if ( !gameObject.activeInHierarchy ) {
            if ( audioSource != null ) {
                audioSource.volume = 0;
            }
            return;
        }

		// World x of the camera's left screen edge at the default depth; the wall counts as
		// visible while its right edge, x + VisibleWidth, lies past it.
		var min = focusCamera.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, 0, this.focusCamera.DefaultZ)).x;

        if ( started ) {
			var visible = transform.position.x + VisibleWidth > min;
            float mult = 1;
            float invisibleMult = 1;
            if ( Runner.HasInstance() && Runner.Instance.CurrentScene.EndlessMode ) {
                // In endless mode the speed grows with distance run: at CurrentDistance 2500 the
                // factor is 1 + 0.5 = 1.5, capped at 2 from 5000 on, while the off-screen speed is
                // halved.
                mult = Mathf.Min( 2, 1 + Runner.Instance.CurrentDistance / 5000 );
                invisibleMult = 0.5f;
            }

            var speed = visible || BulletBoy.State == CannoneerState.Flying ? Speed * SpeedMultiplier * mult : InvisibleSpeed * invisibleMult;
            var move = transform.position + Vector3.right * (GameTime.FixedDelta * speed);
            if (this.BulletBoy.State != CannoneerState.Dying && BulletBoy.State != CannoneerState.Falling) {
                move.y = this.BulletBoy.transform.position.y;
            }
            transform.position = move;
        }

        if ( audioSource != null ) {
			var max = focusCamera.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1, 0, this.focusCamera.DefaultZ)).x;
			var viewLeft = transform.position.x + VisibleWidth - min;
            var viewRight = max - ( transform.position.x - VisibleWidth );
            // Uses the smaller of the two gaps between the wall's edges and the opposite screen
            // edges, full volume at 20 units: a right edge 10 units past the left screen edge
            // gives 0.5, and off screen gives 0.
            audioSource.volume = Mathf.Clamp01( Mathf.Min( viewLeft, viewRight ) / 20 );
        }

        try {
            for ( int i = 0; i < suckedObjects.Count; i++ ) {
                var r = suckedObjects[i];
                var norm = ( r.transform.position - transform.position );
                norm.y = 0;
                // Force along the horizontal line from the wall's centre with strength
                // (VisibleWidth/2 - distance) * 2, outward inside that radius and inward beyond
                // it, so bodies settle on a ring of radius 4.75 by default.
                r.AddForce( norm.normalized * ( VisibleWidth / 2 - norm.magnitude ) * 2 );
                var extraNorm = Quaternion.AngleAxis( 90, Vector3.up ) * norm.normalized;
                // Adds a sideways push at right angles to that line while the body's speed in that
                // direction is under 10, which keeps it circling.
                if ( Vector3.Dot( r.velocity, extraNorm ) < 10 ) {
                    r.AddForce( Quaternion.AngleAxis( 90, Vector3.up ) * norm.normalized * 0.5f, ForceMode.Acceleration );
                }
            }
        } catch {
            // Any exception while applying these forces empties the held list.
            suckedObjects.Clear();
        }
    }

    public override void CheckpointReset() {
        base.CheckpointReset();
        suckedObjects.Clear();
        started = false;
        if ( audioSource != null ) {
            audioSource.volume = 0;
        }
    }

    public void StartMoving() {
        started = true;
    }

    public void StopMoving() {
        started = false;
    }

    void OnTriggerEnter( Collider other ) {
        // Touching BulletBoy counts as a hit with the reason "hitWall"; the same collider can
        // still be taken as a held body below.
        if ( Cannoneer.FromCollider( other ) == BulletBoy ) {
            BulletBoy.HitSomething( other, null, "hitWall" );
        }
        // Only non-kinematic bodies heavier than 0.01 that are not already held are taken.
        if ( other.GetComponent<Rigidbody>() != null && !other.GetComponent<Rigidbody>().isKinematic && other.GetComponent<Rigidbody>().mass > 0.01f && !suckedObjects.Contains( other.GetComponent<Rigidbody>() ) ) {
            other.GetComponent<Rigidbody>().useGravity = false;
            suckedObjects.Add( other.GetComponent<Rigidbody>() );
        }
    }

	public void MoveBack(){
		suckedObjects.Clear();
		transform.position = BulletBoy.transform.position + new Vector3( -MaxDistance, 0, 0 );
	}
}

/*
 * Sizes a beam to the nearest layer-9 collider each frame. Start finds the Collider and Mesh
 * children and records the capsule's height, radius and the mesh's z scale. Update sphere-casts
 * along the capsule's up axis and sets the capsule height from the nearest layer-9 hit, or back to
 * the start height when there is none. It scales the mesh z by the same ratio. It also stretches
 * each child LineRenderer to its own nearest layer-9 ray hit within 30 units.
 */
using UnityEngine;

public class BadLight : MonoBehaviour {
	private float capsuleRadius;
	private float startHeight;
	private float meshStartScale;
	private CapsuleCollider capsule;
	private LineRenderer[] renderers;
	private Transform mesh;
	
	// Use this for initialization
	void Start () {
		capsule = transform.FindChild( "Collider" ).GetComponent<CapsuleCollider>();
		mesh = transform.FindChild( "Mesh" ).transform;
		meshStartScale = this.mesh.localScale.z;
		renderers = transform.GetComponentsInChildren<LineRenderer>();
		initCapsuleEnds();
		// Runs after startHeight is recorded, so scaling ratios stay relative to the authored
		// height.
		updateCapsuleHeight( 1.0f );
	}
	
	private void initCapsuleEnds(){
		this.startHeight = this.capsule.height;
		this.capsuleRadius = this.capsule.radius;
	}
	
	private void updateCapsuleHeight( float newHeight ){
		this.capsule.height = newHeight;
		Vector3 center = this.capsule.center;
		// Centering at half height makes the capsule span local y from 0 up to newHeight.
		center.y = newHeight / 2.0f;
		this.capsule.center = center;
	}
	
	// Update is called once per frame
	void Update () {

		Debug.DrawRay( this.capsule.transform.position,
			this.capsule.transform.rotation * Vector3.up,
			new Color( 0.0f, 1.0f, 0.0f, 1.0f ) );

		float newHeight = this.startHeight;

		RaycastHit[] points = Physics.SphereCastAll( this.capsule.transform.position,
			this.capsuleRadius, this.capsule.transform.rotation * Vector3.up );
		// Sorted because SphereCastAll and RaycastAll give no hit order, and the first layer-9
		// match must be the nearest.
		System.Array.Sort( points, ( a, b ) => a.distance.CompareTo( b.distance ) );
		foreach( RaycastHit point in points ) {
			GameObject obj = point.collider.gameObject;
			if( obj.layer == 9 ) {
				Debug.DrawRay( point.point, point.normal * point.distance );
				// A hit at distance 3 with radius 0.5 gives height 3.5.
				newHeight = point.distance + this.capsuleRadius;
				break;
			}
		}

		foreach( LineRenderer line in this.renderers ) {

			Ray ray = new Ray( line.transform.position, line.transform.TransformDirection( Vector3.forward ));
			Debug.DrawRay( ray.origin,
				ray.direction * 20.0f,
				new Color( 1.0f, 0.0f, 0.0f, 1.0f ) );
			RaycastHit[] hits = Physics.RaycastAll( ray, 30 );
			System.Array.Sort( hits, ( a, b ) => a.distance.CompareTo( b.distance ) );
			
			bool hitWall = false;
			foreach( RaycastHit hit in hits ) {
				if( hit.collider.gameObject.layer == 9 ) {
					line.SetPosition( 1, new Vector3( 0.0f, 0.0f, hit.distance ) );
					hitWall = true;
					break;
				}
			}
			if( !hitWall ) {
				line.SetPosition( 1, new Vector3( 0.0f, 0.0f, 30.0f ) );
			}
		}
		
		Vector3 scale = this.mesh.localScale;
		// With start scale 2, startHeight 5 and newHeight 3.5, the z scale becomes 1.4.
		scale.z = this.meshStartScale * newHeight / this.startHeight;
		this.mesh.localScale = scale;
		updateCapsuleHeight( newHeight );
		
	}
}

/*
 * When BulletBoy enters, plays the Path animation, takes control from BulletBoy, hides its BB
 * child and spawns a ragdoll whose kinematic Head is driven along the path in each Update. When
 * the path raises AnimationFinished, the ragdoll is destroyed, the BB child reappears and
 * BulletBoy is fired from the path target's position along its facing.
 */
using UnityEngine;

public class PathTrigger : BaseMonoBehaviour
{
	public CameraPathBezierAnimator Path;
	
	private GameObject ragdoll;
	private GameObject target;

	protected override void Start ()
	{
		base.Start ();
		
		Path.AnimationFinished += PathFinished;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (Cannoneer.FromCollider(other) == BulletBoy)
		{
			Path.Play();
			BulletBoy.CedeControl();
			
			BulletBoy.FindChild("BB").gameObject.SetActive(false);
			ragdoll = (GameObject)Instantiate(Resources.Load("RagdollBB", typeof(GameObject)), Path.animationTarget.transform.position, Path.animationTarget.transform.rotation);
			Destroy(ragdoll.GetComponentInChildren<RigidbodyHitEffect>());
			var head = GameObjectExtension.FindChild(ragdoll.transform, "Head");
			target = head.gameObject;
			target.GetComponent<Rigidbody>().isKinematic = true;
		}
	}
	
	private void Update()
	{
		if (target != null)
		{
			var pos = Path.bezier.GetPathPosition(Mathf.Clamp01(Path.usePercentage - 0.05f));
			var next = Path.bezier.GetPathPosition(Mathf.Clamp01(Path.usePercentage + 0.05f));
			target.transform.position = Path.animationTarget.position;
			// Points the head along the path tangent, estimated from points 5% behind and ahead
			// (clamped to 0..1), then applies fixed 180 and 90 degree turns.
			target.transform.rotation = Quaternion.FromToRotation(Vector3.up, next - pos) * Quaternion.AngleAxis(180, Vector3.up) * Quaternion.AngleAxis(90, Vector3.back);
		}
	}

	private void PathFinished()
	{
		target = null;
		Path.Stop();
		
		Destroy(ragdoll);
		ragdoll = null;

		BulletBoy.FindChild("BB").gameObject.SetActive(true);
		BulletBoy.transform.position = Path.animationTarget.transform.position;
		BulletBoy.Fire(Path.animationTarget.transform.position, Path.animationTarget.transform.rotation * Vector3.forward * 6, Vector3.zero, Cannon.DefaultGravity);
	}
}

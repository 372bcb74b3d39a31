/*
 * Drives a pickup that, once BulletBoy touches it, flies in front of the camera and falls while
 * the player can tap and swipe it. Jump first eases the object to a point relative to the camera.
 * It then moves the pickup down every update, blocks firing input from one side of the screen, and
 * slows the game sharply once the pickup drops low. A tap on the pickup followed by a swipe plays
 * a flyby of a visual-only copy of BulletBoy and then calls Activate; falling out of view calls
 * reset instead. Every instance shares one static copy of the BulletBoy model.
 */
using System.Collections;
using UnityEngine;
using DevTools;

public class PowerUp : BaseMonoBehaviour {

	public PowerupType Type;

	private Vector3? touchDown;
	private Vector3? startTouchDown;

	public Vector3 CameraFallStartPosition = new Vector3(-1,4,5);
	public Vector3 CameraFallSpeed = new Vector3(-0.5f, -3, 0);
	public float JumpTime = 0.3f;

	private AutoBulletBoy autoBulletBoy;

	/// <summary>
	/// Shared by all PowerUp instances and built once, by the first Start; during a flyby it is
	/// reparented under the camera.
	/// </summary>
	private static GameObject fakeBB;
	private float fakeBBSpeed = 20f;

	protected override void Start() {
		base.Start();

		// The clone keeps the BB child's meshes and Animation but has every MonoBehaviour
		// destroyed, so it runs no game logic; it stays inactive until a swipe.
		if (fakeBB == null)
		{
			fakeBB = Instantiate(BulletBoy.gameObject.transform.FindChild("BB").gameObject);
			fakeBB.GetComponentInChildren<Animation>().Play("Fly");
			foreach (MonoBehaviour mb in fakeBB.GetComponentsInChildren<MonoBehaviour>())
				Destroy(mb);
			fakeBB.SetActive(false);
		}
	}

	void OnReset() {
		setNormalSpeed();
		gameObject.SetActive(false);
	}

	public void Setup() {
	}

	void OnTriggerEnter(Collider other) {
		if (Cannoneer.FromCollider(other) == BulletBoy)  {
			RunCoroutine(Jump());
		}
	}

	/// <summary>
	/// Puts the pickup back into a hidden state at a checkpoint, with a kinematic rigidbody, normal
	/// game speed and the finger trail off.
	/// </summary>
	public override void CheckpointReset()
	{
		base.CheckpointReset();
		if (GetComponent<Rigidbody>() != null)
			GetComponent<Rigidbody>().isKinematic = true;
		OnReset();
		BBInput.Instance.FingerTrailActive = false;
	}

	public static void setNormalSpeed()
	{
		GameTime.NormalSpeed(SlowMoPriority.Highest);
	}

	public static void setGameSpeed(float ratio)
	{
		GameTime.Slow(ratio, SlowMoPriority.Highest);
	}

	IEnumerator Jump() {
		Vector3 pos = CameraFallStartPosition;
		Vector3 speed = CameraFallSpeed;

		// The side of the first touch picks a mirror: a touch in the left half flips the camera
		// offset and drift in x, and moves the input-blocking zone to the right. On a
		// 1000-pixel-wide screen the zone spans x 0 to 600 normally and 400 to 1000 when mirrored.
		bool leftHanded = BBInput.Instance.TouchStartPosition.x < Screen.width / 2;
		float minInputX = 0;
		float maxInputX = Screen.width * 3f / 5;
		if (leftHanded)
		{
			pos.x = -pos.x;
			speed.x = -speed.x;

			minInputX = Screen.width - maxInputX;
			maxInputX = Screen.width;
		}

		{
			// Eases from the current position to the camera position plus the offset over JumpTime
			// of game time; cubic ease-out makes the move fast at first and slow at the end.
			var startTime = GameTime.FixedTime;
			var startPosition = transform.position;
			var localJumpTime = JumpTime;
			while (GameTime.FixedTime - startTime < localJumpTime)
			{
				var t = (GameTime.FixedTime - startTime) / localJumpTime;
				t = Tween.CubicEaseOut(t);
				transform.position = Vector3.Lerp(startPosition, Camera.main.transform.position + pos, t);
				yield return TickerWait.ForUpdate(TickerPriority.First);
			}
		}

		transform.localRotation = Quaternion.identity;

		bool hit = false;
		var startRealTime = Time.realtimeSinceStartup;
		var tutorialSaveKey = "PowerUpGrabTutorial";
		var inTutorial = false;
		// From here on, movement uses real time, because game speed drops to 0.01 and steps in
		// game time would nearly stop the pickup.
		BBInput.Instance.FingerTrailActive = true;
		while (pos.y > -10) {
			// The first time the offset drops below y 2, game speed goes to 0.01 and the drift to
			// a tenth; inTutorial stops this from happening again.
			if (pos.y < 2)
			{
				if (!inTutorial)
				{
					var slowRatio = 0.01f;
					setGameSpeed(slowRatio);
					speed *= 0.1f;
					inTutorial = true;
				}
			}

			yield return TickerWait.ForUpdate(TickerPriority.First);
			float inputX = BBInput.Instance.TouchStartPosition.x;
			// Touches that began inside the zone have their fire flags cleared, so handling the
			// pickup does not register as firing.
			if (inputX >= minInputX && inputX <= maxInputX)
			{
				BBInput.Instance.Fired = false;
				BBInput.Instance.Firing = false;
			}

			var touchDown = BBInput.Instance.TouchDownPos;
			// Once a touch is down, a ray from the current pointer position is cast against this
			// collider, with a range of twice the offset z (10 by default); a hit stays set for
			// the rest of the fall.
			if (touchDown != null && !hit) {
				Ray ray = Camera.main.ScreenPointToRay(BBInput.Instance.CurrentPosition);
				RaycastHit hitInfo;
				if (GetComponent<Collider>().Raycast(ray, out hitInfo, CameraFallStartPosition.z * 2)) {
					hit = true;
				}
			}

			// A swipe after a hit saves the tutorial flag, restores speed, plays the pickup's
			// sound and starts the flyby, which runs on real time.
			if (hit && BBInput.Instance.Swipe)
			{
				PlayerPrefs.SetInt(tutorialSaveKey, 1);
				setNormalSpeed();
				BBInput.Instance.Fired = false;
				BBInput.Instance.Firing = false;
				AudioSource.PlayClipAtPoint(GetComponent<AudioSource>().clip, Vector3.zero);

				fakeBB.transform.parent = Camera.main.transform;

				fakeBB.transform.localPosition = new Vector3(-5, -5, CameraFallStartPosition.z);
				fakeBB.SetActive(true);
				fakeBB.GetComponent<Animation>().enabled = true;
				fakeBB.GetComponent<Animation>().Play("Fly");
				var slowSpeed = 0.1f;
				// The clip speed 1 / 0.1 = 10 is the inverse of the game speed set on the next
				// line.
				fakeBB.GetComponent<Animation>()["Fly"].speed = 1f / slowSpeed;
				setGameSpeed(slowSpeed);

				transform.parent = Camera.main.transform;
				var touchCurrent = BBInput.Instance.CurrentPosition;
				var worldStartTouch = Camera.main.ScreenToWorldPoint(new Vector3(touchCurrent.x, touchCurrent.y, CameraFallStartPosition.z));
				var worldTouch = Camera.main.ScreenToWorldPoint(new Vector3(touchDown.Value.x, touchDown.Value.y, CameraFallStartPosition.z));
				worldTouch.z = transform.position.z;

				// direction points from where the touch went down toward where it is now, that is,
				// along the swipe. The double starts 8 units behind the pickup on that line and
				// heads into it.
				Vector3 direction = (worldStartTouch - worldTouch).normalized;
				fakeBB.transform.position = transform.position - direction * 8f;
				var startPos = fakeBB.transform.localPosition;
				var fakeBBVelocity = direction * fakeBBSpeed;
				var lastTime = Time.realtimeSinceStartup;
				fakeBB.transform.LookAt(transform.position);
				fakeBB.transform.Rotate(Vector3.right, 90);
				// The first leg moves at 20 units per real second and ends after 18 units or
				// within 1 unit of the pickup. The second leg crawls at a tenth of that speed for
				// 0.5 s. The third runs at full speed for another 18 units.
				while (Vector3.Distance(fakeBB.transform.localPosition, startPos) < 18 && Vector3.Distance(fakeBB.transform.localPosition, transform.localPosition) > 1)
				{
					fakeBB.transform.localPosition = startPos + fakeBBVelocity * (Time.realtimeSinceStartup - lastTime);

					yield return TickerWait.ForUpdate(TickerPriority.First);
				}
				fakeBBVelocity = direction * fakeBBSpeed * 0.1f;
				startPos = fakeBB.transform.localPosition;
				lastTime = Time.realtimeSinceStartup;
				while (Time.realtimeSinceStartup - lastTime < 0.5f)
				{
					Debug.DrawRay(worldTouch, Vector3.up);
					fakeBB.transform.localPosition = startPos + fakeBBVelocity * (Time.realtimeSinceStartup - lastTime);

					yield return TickerWait.ForUpdate(TickerPriority.First);
				}
				fakeBBVelocity = direction * fakeBBSpeed;
				startPos = fakeBB.transform.localPosition;
				lastTime = Time.realtimeSinceStartup;
				while (Vector3.Distance(fakeBB.transform.localPosition, startPos) < 18)
				{
					fakeBB.transform.localPosition = startPos + fakeBBVelocity * (Time.realtimeSinceStartup - lastTime);

					yield return TickerWait.ForUpdate(TickerPriority.First);
				}

				reset();
				Activate();
				yield break;
			}

			// pos advances by speed times the real seconds since the previous step; the loop ends
			// when pos.y reaches -10, and reset then hides the pickup.
			pos += speed * (Time.realtimeSinceStartup - startRealTime);
			startRealTime = Time.realtimeSinceStartup;
			transform.position = Camera.main.transform.position + pos;
		}
		reset();
	}
	/// <summary>
	/// Undoes what Jump set up: the trail goes off, the pickup and the double are hidden, speed
	/// returns to normal and the pickup is detached from the camera.
	/// </summary>
	void reset() {
		BBInput.Instance.FingerTrailActive = false;
		gameObject.SetActive(false);
		setNormalSpeed();
		fakeBB.SetActive(false);
		transform.parent = null;
	}

	/// <summary>
	/// Finishes once cannonAmount distinct non-AutoFire cannons have been entered. A cannon counts
	/// on the tick it becomes current, so staying in one cannon counts once. With 2 it ends at the
	/// second new manual cannon, and with 0 or less at the first.
	/// </summary>
	IEnumerator waitAmountOfCannons(int cannonAmount)
	{
		Cannon previousCannon = null;
		while (true)
		{
			var cannon = BulletBoy.CurrentCannon;
			if (cannon != null && cannon != previousCannon)
			{
				if (!cannon.AutoFire)
				{
					cannonAmount--;
					if (cannonAmount <= 0)
						break;
				}
			}
			previousCannon = cannon;
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
	}

	public void Activate()
	{
		
	}
}

/*
 * Runs a slow-motion bonus in which a shared pool of coins drops from the top of the screen and
 * the player swipes them to collect them. Start builds the pool once for all instances. Activate
 * lays out, shuffles and staggers the coins, slows the game, and polls input each frame until no
 * coin is left on screen, then restores firing and normal speed.
 */
using UnityEngine;
using System.Collections;

public class Coins : Ability
{
	public override string AbilityId
	{
		get { return "Coins"; }
	}

	public GameObject coinPrefab;

	/// <summary>
	/// Static, so every instance shares the four coins created by the first Start.
	/// </summary>
	public static CoinHolder[] coins;

	public class CoinHolder
	{
		public GameObject gameObject;
		public Vector3 startPosition;
		public Animation animation;
		public bool Moving = true;
	}

	const float startZ = 5;

	public static void setNormalSpeed () {
		GameTime.NormalSpeed (SlowMoPriority.Highest);
	}

	protected override void Start ()
	{
		base.Start ();
		if (coins == null) {
			int count = 4;
			coins = new CoinHolder[count];
			for (int i = 0; i < count; i++) {
				coins [i] = new CoinHolder ();
				coins [i].gameObject = GameObject.Instantiate (coinPrefab);
				coins [i].animation = coins [i].gameObject.GetComponentInChildren<Animation> ();
				coins [i].gameObject.SetActive (false);
			}
		}
	}

	IEnumerator grab (CoinHolder coin) {
		coin.animation.Play ();
		yield return TickerWait.ForAnimation (coin.animation);
		coin.gameObject.SetActive (false);
	}

	public override IEnumerator Activate ()
	{
		for (int i = 0; i < coins.Length; i++) {
			CoinHolder coin = coins [i];
			coin.gameObject.SetActive (true);
			coin.gameObject.transform.position = Vector3.zero;
			coin.Moving = true;
		}

		SingletonMonoBehaviour<BBInput>.Instance.CanFire = false;

		// Set up positions for the coins.
		float normSpeed = 0.05f;
		var start = Camera.main.ViewportToWorldPoint (new Vector3 (0.1f, 1, startZ));
		var end = Camera.main.ViewportToWorldPoint (new Vector3 (0.9f, 1, startZ));
		Renderer rend = coins [0].gameObject.GetComponentInChildren<Renderer> ();
		// The coins sit at the origin here, so their bounds act as extents that pull both ends
		// inward and keep whole coins on screen.
		start += new Vector3 (rend.bounds.max.x, rend.bounds.max.y);
		end += new Vector3 (rend.bounds.min.x, rend.bounds.max.y);
		setGameSpeed (normSpeed);

		for (int i = 0; i < coins.Length; i++) {
			CoinHolder coin = coins [i];
			coin.gameObject.transform.parent = Camera.main.transform;
			// With four coins, i/3 places them at 0, 1/3, 2/3 and all of the way from start to
			// end.
			coin.gameObject.transform.position = (end - start) * i / (coins.Length - 1) + start;
		}
		coins.Shuffle();
		for (int i = 0; i < coins.Length; i++) {
			// After the shuffle each coin is raised a further 3 units per index, so they fall in a
			// random order.
			coins [i].gameObject.transform.localPosition += Vector3.up * i * 3;
			coins [i].startPosition = coins [i].gameObject.transform.localPosition;
		}

		float speed = 5;
		float startTime = Time.realtimeSinceStartup;
		bool grabbing = false;
		RaycastHit hitInfo = default(RaycastHit);
		SingletonMonoBehaviour<BBInput>.Instance.FingerTrailActive = true;

		bool anyVisible;
		while (true) {
			// Update position of coins
			anyVisible = false;
			foreach (CoinHolder coin in coins) {
				if (coin.Moving) {
					// Uses real time, so the fall speed of 5 units per second ignores the slowed
					// game clock.
					coin.gameObject.transform.localPosition = Vector3.down * (Time.realtimeSinceStartup-startTime) * speed + coin.startPosition;
				}
				// A coin counts while active and above a local height of -4; grabbed coins drop
				// out once their grab coroutine deactivates them.
				anyVisible = anyVisible || (coin.gameObject.activeInHierarchy && coin.gameObject.transform.localPosition.y > -4);
			}

			if (!anyVisible) {
				break;
			}

			// Check for grab
			if (SingletonMonoBehaviour<BBInput>.Instance.TouchDownPos != null && !grabbing) {
				// A press that hits any collider within 10 units arms a grab; the next swipe
				// collects the coin whose own object owns that collider.
				var ray = Camera.main.ScreenPointToRay(SingletonMonoBehaviour<BBInput>.Instance.CurrentPosition);
				if (Physics.Raycast(ray, out hitInfo, 10)) {
					grabbing = true;
				}
			}

			if (SingletonMonoBehaviour<BBInput>.Instance.Swipe && grabbing) {
				foreach (CoinHolder coin in coins) {
					if (coin.gameObject == hitInfo.collider.gameObject) {
						coin.Moving = false;
						RunCoroutine (grab (coin));
						break;
					}
				}
				grabbing = false;
			}
			yield return TickerWait.ForUpdate (TickerPriority.First);
		}

		SingletonMonoBehaviour<BBInput>.Instance.FingerTrailActive = false;
        SingletonMonoBehaviour<BBInput>.Instance.CanFire = true;
		setNormalSpeed ();
	}

	public static void setGameSpeed (float ratio) {
		GameTime.Slow (ratio, SlowMoPriority.Highest);
		if (coins != null) {
			foreach (CoinHolder coin in coins) {
				AnimationState state = coin.animation ["Grab"];
				if (state != null) {
					// Scales the Grab animation by the inverse ratio, 20 for the 0.05 that
					// Activate uses.
					state.speed = 1 / ratio;
				}
			}
		}
	}

	public override void Reset ()
	{
		for (int i = 0; i < coins.Length; i++) {
			coins [i].gameObject.SetActive (false);
		}

		StopCoroutines ();
		SingletonMonoBehaviour<BBInput>.Instance.FingerTrailActive = false;
		SingletonMonoBehaviour<BBInput>.Instance.CanFire = true;
		setNormalSpeed ();
	}
}

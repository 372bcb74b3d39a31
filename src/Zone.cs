using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives a section its own ticker and runs it only while the character, or a registered Activator,
/// is near the section's playable bounds.
/// </summary>
public class Zone : MonoBehaviour {
	/// <summary>
	/// How far from the bounds the character wakes a zone, about half a screen.
	/// </summary>
	const float CharacterDistance = 30;

	public static List<Activator> activators = new List<Activator>();

	public bool ZoneEnabled { get; private set; }

	TickerBase ticker;
	TickerBase parent;
	[SerializeField]
	Bounds localBounds;

	/// <summary>
	/// The bounds of the section's colliders (kill boundaries left out), following the section as it moves.
	/// </summary>
	public Bounds PlayableBounds {
		get { return new Bounds(transform.position + localBounds.center, localBounds.size); }
	}

	void Awake() {
		ticker = GetComponent<TickerBase>();
		if (ticker == null) {
			ticker = gameObject.AddComponent<TickerBase>();
		}
	}

	public void UpdateBounds() {
		var bounds = new Bounds(transform.position, Vector3.zero);
		foreach (var c in GetComponentsInChildren<Collider>()) {
			if (c.GetComponent<Boundary>() == null) {
				bounds.Encapsulate(c.bounds);
			}
		}
		localBounds = new Bounds(bounds.center - transform.position, bounds.size);
	}

	void FixedUpdate() {
		var on = BulletBoy.Instance != null && IsNear(BulletBoy.Instance.transform, CharacterDistance);
		activators.RemoveAll(a => a.transform == null);
		foreach (var a in activators) {
			on = on || IsNear(a.transform, a.distance);
		}
		SetEnabled(on);
	}

	void OnDisable() {
		SetEnabled(false);
	}

	bool IsNear(Transform t, float distance) {
		var bounds = PlayableBounds;
		bounds.Expand(distance * 2);
		return bounds.Contains(t.position);
	}

	void SetEnabled(bool on) {
		if (on == ZoneEnabled) {
			return;
		}
		ZoneEnabled = on;
		if (on) {
			parent = Ticker.GetTickerFor(gameObject);
			parent.Add(ticker);
		} else {
			parent.Remove(ticker);
		}
	}
}

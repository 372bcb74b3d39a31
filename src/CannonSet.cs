using System;
using UnityEngine;

/// <summary>
/// Set of cannons to fire at the same time, as in Under The Sea.
/// </summary>
public class CannonSet : BaseMonoBehaviour {
	/// <summary>
	/// Items set.
	/// </summary>
	[Serializable]
	public class Item {
	    public Cannon Cannon;
		public float TimeOffset;
	}

    public Item[] Items;

    /// <summary>
    /// Start when player enters?
    /// </summary>
    public bool StartOnEnter;

    /// <summary>
    /// Start moving all the other cannons.
    /// </summary>
    public void StartMoving() {
        var first = GetComponent<Cannon>();
        first.StartMoving();

	    foreach (var item in Items) {
	        item.Cannon.StartMoving();
	        // Each item is timed against the first cannon's StartTime, read after that cannon has
	        // started, so the offsets stay fixed.
	        item.Cannon.Translation.StartTime = first.Translation.StartTime + item.TimeOffset;
	        item.Cannon.Rotation.StartTime = first.Rotation.StartTime + item.TimeOffset;
	    }
	}

    /// <summary>
    /// Stop moving all the other cannons.
    /// </summary>
    public void StopMoving() {
        var first = GetComponent<Cannon>();
        first.StopMoving();
        foreach (var item in Items)
            item.Cannon.StopMoving();
    }

    public override void CheckpointReset() {
	    base.CheckpointReset();
	    StopMoving();

	    var first = GetComponent<Cannon>();
	    // The first cannon is frozen at the current time, and the items are put TimeOffset ahead
	    // of it.
	    first.Translation.StartTime = first.Rotation.StartTime = first.Translation.StopTime = first.Rotation.StopTime = GameTime.FixedTime;
		
		foreach (var item in Items) {
			item.Cannon.Translation.StartTime = GameTime.FixedTime + item.TimeOffset;
			item.Cannon.Translation.StopTime = GameTime.FixedTime;

			item.Cannon.Rotation.StartTime = GameTime.FixedTime + item.TimeOffset;
			// Stopping half a tween after now leaves the view mid-turn at its settled pose.
			item.Cannon.Rotation.StopTime = GameTime.FixedTime + CannonRotation.TweenDuration / 2;
		}
	}

    void Update() {
        // if start on enter is on, and it hasn't started moving yet, and the cannoneer played, start moving
        var first = GetComponent<Cannon>();
        if (first == null)
            return;

        // Move turns true once StartMoving runs, so this fires only once until the next reset.
        if (StartOnEnter && !first.Move && first.Cannoneer != null)
            StartMoving();
    }
}

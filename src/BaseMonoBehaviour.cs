using System.Collections;
using System.Collections.Generic;
using UnityEngine;


///<summary>
///Base class that contains some common things that I want all my MonoBehaviours to have, such as that they know their start positions, have tickers associated with them, and manage their coroutines/ticks.
///</summary>
public class BaseMonoBehaviour : MonoBehaviour {
	/// <summary>
	/// The start position.
	/// </summary>
	protected Vector3 startPosition;
	/// <summary>
	/// The start rotation.
	/// </summary>
	protected Quaternion startRotation;

	/// <summary>
	/// The zone.
	/// </summary>
	protected Zone Zone;

	/// <summary>
	/// The fixed frame in which the last checkpoint reset happened.
	/// </summary>
	[HideInInspector]
	public int LastResetFrame = -1;

	/// <summary>
	/// The initialization priority.
	/// </summary>
	[HideInInspector]
	public TickerPriority initPriority = TickerPriority.Cannon;

	private bool baseStarted;
	protected bool inScene;
	private event System.Action OnStart;
	/// <summary>
	/// The ticker this game object is assigned to.
	/// </summary>
	/// <value>The local ticker.</value>
	public TickerBase LocalTicker {
		get {
			return Ticker.GetTickerFor (gameObject);
		}
	}
	/// <summary>
	/// The ticker of the scene this instance is in.
	/// </summary>
	/// <value>The scene ticker.</value>
	public TickerBase SceneTicker {
		get {
			// Walks up to the root transform and returns its TickerBase; returns null when the
			// object has no parent, since the loop never runs.
			for (Transform parent = transform.parent; parent != null; parent = parent.parent) {
				if (parent.parent == null) {
					return parent.GetComponent<TickerBase> ();
				}
			}
			return null;
		}
	}

	/// <summary>
	/// The which is the ticker available to any scene.
	/// </summary>
	/// <value>The global ticker.</value>
	public TickerBase GlobalTicker {
		get {
			return global::GlobalTicker.Ticker;
		}
	}

	/// <summary>
	/// Gets the start position.
	/// </summary>
	/// <value>The start position.</value>
	public Vector3 StartPosition {
		get {
			return startPosition;
		}
	}
	/// <summary>
	/// Gets the BulletBoy.
	/// </summary>
	/// <value>The bullet boy.</value>
	protected BulletBoy BulletBoy{ get; private set; }
	/// <summary>
	/// Gets the section.
	/// </summary>
	/// <value>The section.</value>
	protected RunnerSection Section{ get; private set; }

	/// <summary>
	/// Causes the ticker to run the coroutine 
	/// </summary>
	/// <returns>The coroutine.</returns>
	/// <param name="coroutine">Coroutine.</param>
	protected IEnumerator RunCoroutine (IEnumerator coroutine) {
		// The coroutine is tracked so StopCoroutines and CheckpointReset can stop it later through
		// the local ticker.
		coroutines.Add (coroutine);
		LocalTicker.Run (coroutine);
		return coroutine;
	}
	/// <summary>
	/// Halts a coroutine
	/// </summary>
	/// <param name="coroutine">Coroutine.</param>
	protected void HaltCoroutine (IEnumerator coroutine) {
		coroutines.Remove (coroutine);
		LocalTicker.Stop (coroutine);
	}

	/// <summary>
	/// Stop all coroutines
	/// </summary>
	public virtual void StopCoroutines () {
		if (coroutines == null) {
			return;
		}
		// Stops every tracked coroutine, then clears the list, so a later HaltCoroutine on one of
		// them only removes from an empty list.
		foreach (var coroutine in coroutines) {
			LocalTicker.Stop (coroutine);
		}
		coroutines.Clear ();
	}

	/// <summary>
	/// Creates an audio singleton to start playing playing sounds and music. Clips are not played otherwise
	/// </summary>
	protected void CreateMainAudio () {
		if (!SingletonMonoBehaviour<MainAudio>.HasInstance ()) {
			Debug.Log ("Creating MainAudio");
			var audio = Instantiate (Resources.Load ("MainAudio")) as GameObject;
			audio.name = "MainAudio";
		}
	}

	private List<IEnumerator> coroutines = new List<IEnumerator> ();
	private List<System.Action> ticks = new List<System.Action> ();

	/// <summary>
	/// Registers this behaviour with the ticker of its scene.
	/// </summary>
	protected virtual void Awake () {
		if (Application.isPlaying) {
			// Registers from Awake when the scene ticker already exists; Start retries for objects
			// whose ticker was not ready yet, and inScene keeps them from being registered twice.
			if (SceneTicker != null && SceneTicker.Ticker != null) {
				inScene = true;
				SceneTicker.Ticker.AddSceneBehaviour (this);
			}
		}
	}

	/// <summary>
	/// Stores the start position and rotation, resets the instance and finds its zone and section. Override this instead of Start.
	/// </summary>
	public virtual void Init () {
		BulletBoy = BulletBoy.Instance;
		// Local, not world, values are stored because CheckpointReset restores them into
		// localPosition and localRotation.
		startPosition = transform.localPosition;
		startRotation = transform.localRotation;
		// The reset runs before Zone and Section are looked up, so an override of CheckpointReset
		// must not rely on them during the first Init.
		CheckpointReset ();


		// Takes the nearest Zone and nearest RunnerSection among the ancestors, and stops early
		// once both are found.
		for (var parent = transform.parent; (bool)parent; parent = parent.parent) {
			Zone = Zone != null ? Zone : parent.GetComponent<Zone> ();
			Section = Section != null ? Section : parent.GetComponent <RunnerSection>();
			if (Zone != null && Section != null) {
				break;
			}
		}
	
		// Set only after Init finishes, so RunOnStart queues actions until then; an action queued
		// on OnStart only runs if Start is called after it was added.
		baseStarted = true;
	}

	/// <summary>
	/// Unity method called at start, don't call this in subclasses, use Init instead.
	/// </summary>
	protected virtual void Start () {
		if (!inScene) {
			if (Application.isPlaying) {
				if (SceneTicker != null) {
					inScene = true;
					SceneTicker.Ticker.AddSceneBehaviour (this);
				}
			}
		}
		if (OnStart!=null) {
			OnStart ();	
		}
	}

	/// <summary>
	/// Runs the given action after Start, if the instance hasn't started it will be added as a to be performed when then Start has been finished.
	/// </summary>
	/// <param name="action">Action.</param>
	public void RunOnStart (System.Action action) {
		if (baseStarted) {
			action ();
		} else {
			OnStart += action;
		}
	}

	/// <summary>
	/// Runs the the specified action after a number of seconds.
	/// </summary>
	/// <param name="action">Action.</param>
	/// <param name="seconds">Seconds.</param>
	protected void RunWithDelay (System.Action action, float seconds) {
		RunCoroutine (RunWithDelayCoroutine (action, seconds));
	}
	private IEnumerator RunWithDelayCoroutine (System.Action action, float seconds) {
		// Uses real time, so the delay still runs out when game time is paused or scaled.
		var startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < seconds) {
			yield return TickerWait.ForRenderUpdate ();
		}
		action ();
	}

	/// <summary>
	/// Removes the added ticks and unregisters this behaviour from the scene ticker.
	/// </summary>
	protected virtual void OnDestroy () {
		// Ticks are removed only while the scene ticker still exists, because after it has gone
		// there is nothing left to remove them from.
		if (SceneTicker != null && SceneTicker.Ticker != null) {
			foreach (var tick in ticks) {
				LocalTicker.Remove (tick);
			}
			if (SceneTicker != null && SceneTicker.Ticker != null) {
				SceneTicker.Ticker.SceneBehaviours.Remove (this);
			}
		}
	}

	/// <summary>
	/// I don't recommend using this method, rather add tick methods that you perform on unity's Update and FixedUpdate methods, in the Init method.
	/// </summary>
	/// <param name="priority">Priority.</param>
	/// <param name="action">Action.</param>
	protected void LocalTickerAdd (TickerPriority priority, System.Action action) {
		if (!Application.isPlaying) {
			return;
		}
		LocalTicker.Add (priority, action);
		// Remembered so OnDestroy can unregister the tick.
		ticks.Add (action);
	}

	/// <summary>
	/// Resets positions and rotations, stops coroutines, and sets LastResetFrame to the current frame.
	/// </summary>
	public virtual void CheckpointReset () {
		if (Application.isPlaying) {
			// Records the fixed frame so other code can tell which objects were reset in this
			// frame.
			LastResetFrame = global::GlobalTicker.FixedFrameCount;
		}
		// Writes only when the value differs, which avoids a needless transform change.
		if (transform.localPosition != startPosition) {
			transform.localPosition = startPosition;
		}
		if (transform.localRotation != startRotation) {
			transform.localRotation = startRotation;
		}
		StopCoroutines ();
	}

	public virtual void ReviveReset () {
	}

	public virtual void LevelFirstStart () {
	}

}

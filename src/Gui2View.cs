using UnityEngine;
using Flux;

/// <summary>
/// Base of every GUI view. A hidden view keeps its GameObject active but is not Visible, so it takes no
/// touches. Its named sequences are the Flux sequences on child objects of that name (nearest view
/// above them is this one); they play on unscaled frame time, so they run while GameTime is paused.
/// </summary>
public class Gui2View : BaseMonoBehaviour {

	/// <summary>
	/// Depth of the view in front of the GUI camera; BoundingBox places the view at -ZIndex.
	/// </summary>
	public float ZIndex;

	private bool visible = true;
	private FSequence current;
	private System.Action onFinish;

	public bool Visible {
		get {
			return visible;
		}
	}

	/// <summary>
	/// Set while an outro runs before the view hides.
	/// </summary>
	public bool Hiding { get; set; }

	public bool TouchEnabled { get; set; } = true;

	public bool TouchEnabledInHierarchy {
		get {
			return TouchEnabled && visible && (Parent == null || Parent.TouchEnabledInHierarchy);
		}
	}

	/// <summary>
	/// The nearest view above this one; touches bubble up to it.
	/// </summary>
	public Gui2View Parent {
		get {
			for (Transform t = transform.parent; t != null; t = t.parent) {
				Gui2View view = t.GetComponent<Gui2View>();
				if (view != null) {
					return view;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Makes the view visible and touchable again, also when its GameObject was deactivated.
	/// </summary>
	public virtual void Show() {
		gameObject.SetActive(true);
		visible = true;
		Hiding = false;
		TouchEnabled = true;
	}

	public virtual void Hide() {
		visible = false;
		Hiding = false;
	}

	public virtual void ShowAnimated() {
		Show();
		Play("Intro");
	}

	public virtual void HideAnimated() {
		Hiding = true;
		TouchEnabled = false;
		Play("Outro", Hide);
	}

	public bool HasSequence(string sequence) {
		return FindSequence(sequence) != null;
	}

	/// <summary>
	/// Stops the current sequence (its callback is dropped) and plays this one, which becomes current;
	/// onFinish runs when it ends, at once when the view has no such sequence.
	/// </summary>
	public void Play(string sequence, System.Action onFinish = null) {
		StopCurrent();
		current = FindSequence(sequence);
		if (current == null) {
			if (onFinish != null) {
				onFinish();
			}
			return;
		}
		this.onFinish = onFinish;
		current.Finished += CurrentFinished;
		current.Stop();
		current.Play();
	}

	public bool IsPlaying {
		get {
			return current != null && current.IsPlaying;
		}
	}

	public bool IsPlayingSequence(string sequence) {
		FSequence s = FindSequence(sequence);
		return s != null && s.IsPlaying;
	}

	public void GoToFirstFrame(string sequence) {
		GoTo(sequence, false);
	}

	public void GoToLastFrame(string sequence) {
		GoTo(sequence, true);
	}

	public void PauseCurrentSequence() {
		if (current != null) {
			current.Pause();
		}
	}

	public void ResumeCurrentSequence() {
		if (current != null) {
			current.Resume();
		}
	}

	/// <summary>
	/// The Single variants leave the current sequence alone (hover overlays on buttons).
	/// </summary>
	public void PlaySingle(string sequence) {
		FSequence s = FindSequence(sequence);
		if (s != null) {
			s.Stop();
			s.Play();
		}
	}

	public void StopSingle(string sequence) {
		FSequence s = FindSequence(sequence);
		if (s != null) {
			s.Stop();
		}
	}

	public void GoToLastFrameSingle(string sequence) {
		FSequence s = FindSequence(sequence);
		if (s != null) {
			s.Stop();
			s.SetCurrentFrame(s.TotalFrames);
		}
	}

	/// <summary>
	/// Reached by "Gui/Message" events of the view's sequences.
	/// </summary>
	public virtual void Message(string message) {
	}

	/// <summary>
	/// Reached by "Gui/UpdateText" events; refreshes texts that depend on values or language.
	/// </summary>
	public virtual void UpdateText() {
	}

	/// <summary>
	/// Returning false lets the touch bubble up to the Parent.
	/// </summary>
	public virtual bool OnTouchBegan(int index, Vector3 position) {
		return false;
	}

	public virtual bool OnTouchEnded(int index, Vector3 position, bool inside) {
		return false;
	}

	public virtual void OnTouchCancel(int index) {
	}

	public virtual void OnHoverBegan(Vector3 position) {
	}

	public virtual void OnHoverEnded(Vector3 position) {
	}

	private void GoTo(string sequence, bool last) {
		FSequence s = FindSequence(sequence);
		if (s == null) {
			return;
		}
		StopCurrent();
		current = s;
		s.Stop();
		s.SetCurrentFrame(last ? s.TotalFrames : 0);
	}

	private void StopCurrent() {
		if (current != null) {
			current.Finished -= CurrentFinished;
			current.Stop();
		}
		current = null;
		onFinish = null;
	}

	private void CurrentFinished() {
		current.Finished -= CurrentFinished;
		System.Action action = onFinish;
		onFinish = null;
		if (action != null) {
			action();
		}
	}

	private FSequence FindSequence(string sequence) {
		foreach (FSequence s in GetComponentsInChildren<FSequence>(true)) {
			if (s.name == sequence && s.transform != transform && Owner(s) == this) {
				return s;
			}
		}
		return null;
	}

	private static Gui2View Owner(FSequence sequence) {
		for (Transform t = sequence.transform.parent; t != null; t = t.parent) {
			Gui2View view = t.GetComponent<Gui2View>();
			if (view != null) {
				return view;
			}
		}
		return null;
	}
}

/*
 * A pressable view that plays Down, Up and focus animation sequences and grabs its touch on press.
 * It fires Click only when released over itself, while Down and Up fire on every press and
 * release.
 */
using UnityEngine;
using TMPro;

public class Gui2Button : Gui2View {

	public System.Action Click;
	public System.Action Down;
	public System.Action Up;
	[HideInInspector]
	public bool Pressed;
	public bool ResetOnClick = true;
	public string Sound = "SFX Button";

	private bool toggleActive;

	/// <summary>
	/// Setting it runs Reset again so the idle frame matches the new state at once.
	/// </summary>
	public bool Active {
		get {
			return toggleActive;
		}
		set {
			toggleActive = value;
			Reset();
		}
	}

	private void OnEnable() {
		Reset();
	}

	/// <summary>
	/// Grabbing the touch sends its end here even if the pointer moves off, and returning true
	/// stops bubbling to parents.
	/// </summary>
	public override bool OnTouchBegan(int index, Vector3 position) {
		if (!toggleActive && HasSequence("DownInactive")) {
			GoToLastFrame("DownInactive");
		} else if (HasSequence("Down")) {
			GoToLastFrame("Down");
		} 

		if (Down != null) {
			Down();
		}

		Gui2.Instance.GrabTouch(this, index);

		Pressed = true;

		return true;
	}
	
	public override bool OnTouchEnded(int index, Vector3 position, bool inside) {
		if (!Pressed) {
			// Returning false lets parents try when this button never saw the press.
			return false;
		}
		Pressed = false;

		if (inside) {
			if (ResetOnClick) {
				Reset();
			}

			if (Click != null) {
				Click();
			}

			if (!string.IsNullOrEmpty(Sound)) {
				MainAudio.PlaySound(Sound);
			}
		} else {
			Reset();
		}

		if (Up != null) {
			Up();
		}

		return true;
	}

	public override void OnTouchCancel(int index) {
		Reset();
		Pressed = false;
	}

	public override void OnHoverBegan(Vector3 position) {
		if (Gui2.Instance.CanTouch(this) && HasSequence("GotFocus")) {
			StopSingle("LostFocus");
			PlaySingle("GotFocus");
		}
	}

	public override void OnHoverEnded(Vector3 position) {
		if (Gui2.Instance.CanTouch(this) && TouchEnabledInHierarchy && HasSequence("LostFocus")) {
			StopSingle("GotFocus");
			PlaySingle("LostFocus");
		}
	}


	/// <summary>
	/// Picks the idle frame by priority: the inactive sequences first when not Active, then the
	/// last frame of Up, else the first frame of Down.
	/// </summary>
	public void Reset() {
		if (HasSequence("LostFocus")) {
			GoToLastFrameSingle("LostFocus");
		}
		
		if (!toggleActive && HasSequence("UpInactive")) {
			GoToLastFrame("UpInactive");
		} else if (!toggleActive && HasSequence("DownInactive")) {
			GoToFirstFrame("DownInactive");
		} else if (HasSequence("Up")) {
			GoToLastFrame("Up");
		} else if (HasSequence("Down")) {
			GoToFirstFrame("Down");
		} 
	}
}

/*
 * A level-select button bound to one save entry by LevelsResource and LevelIndex. Setup shows the
 * Current, Locked or Completed marker, and Update plays a one-time unlock when a newly playable
 * level becomes visible. Touch, hover and Tap act only while the level is playable and
 * RunnerMenuCamera allows interaction.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class Gui2LevelButton : Gui2Button {

	public int LevelIndex;
	public string LevelsResource = string.Empty;

	public GameObject Current;
	public GameObject Locked;
	public GameObject Completed;
	public GameObject PieceGrabbed;

	private Renderer renderer_;

	protected override void Start() {
		base.Start();

		Click += Tap;
		// Tap plays the button sound itself, only for a level it opens, so the release plays none.
		Sound = string.Empty;

		foreach (TextMeshPro label in GetComponentsInChildren<TextMeshPro>(true)) {
			// Labels show the level number counted from one, so LevelIndex 0 shows "1".
			label.text = (LevelIndex+1).ToString();
		}

		// The empty mesh with unit bounds and the MeshRenderer give renderer_.isVisible, which
		// Update uses to know whether a camera sees the button.
		Mesh mesh = new Mesh();
		mesh.bounds = new Bounds(Vector3.zero, Vector3.one);
		MeshFilter meshFilter = gameObject.GetOrAddComponent<MeshFilter>();
		meshFilter.mesh = mesh;
		renderer_ = gameObject.GetOrAddComponent<MeshRenderer>();
	}

	public void Setup() {
		RunnerLevelSave save = RunnerSaveGame.GetLevel(LevelsResource, LevelIndex);

		Current.SetActive(false);
		Locked.SetActive(false);
		Completed.SetActive(false);

		if (save.Completed) {
			Completed.SetActive(true);
		} else if (save.Playable && !save.PlayableCheck) {
			Locked.SetActive(true);
		} else if (save.Playable) {
			Current.SetActive(true);
			Current.GetComponent<Animation>().PlayAnimation("Loop");
		} else {
			Locked.SetActive(true);
		}

		PieceGrabbed.SetActive(save.PieceGrabbed);
	}

	private void Update() {
		if (renderer_ != null && renderer_.isVisible) {
			RunnerLevelSave save = RunnerSaveGame.GetLevel(LevelsResource, LevelIndex);
			if (!save.Completed && save.Playable && !save.PlayableCheck
			    && SingletonMonoBehaviour<RunnerMenuCamera>.Instance.CanInteract) {
				// Saving PlayableCheck before playing makes the unlock run once per level,
				// including in later sessions that load this save.
				save.PlayableCheck = true;
				RunnerSaveGame.SaveLevel(save);
				PlayUnlock();
			}
		}
	}

	public void PlayUnlock() {
		RunCoroutine(UnlockCoroutine());
	}

	private IEnumerator UnlockCoroutine() {
		Locked.SetActive(false);
		Current.SetActive(true);
		Reset();
		Play("CurrentIntro");
		// Polled each update at the first ticker priority until the intro finishes, after which
		// the loop starts.
		while (IsPlaying) {
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
		Current.GetComponent<Animation>().PlayAnimation("Loop");
	}

	private bool IsPlayable {
		get {
			RunnerLevelSave save = RunnerSaveGame.GetLevel(LevelsResource, LevelIndex);
			return save.Playable
				&& SingletonMonoBehaviour<RunnerMenuCamera>.Instance.CanInteract;
		}
	}

	public override bool OnTouchBegan(int index, Vector3 position) {
		if (!IsPlayable) {
			return false;
		}

		return base.OnTouchBegan(index, position);
	}

	public override void OnHoverBegan(Vector3 position) {
		if (!IsPlayable) {
			return;
		}

		base.OnHoverBegan(position);
	}

	public override void OnHoverEnded(Vector3 position) {
		if (!IsPlayable) {
			return;
		}
		
		base.OnHoverEnded(position);
	}

	private void Tap() {
		RunnerLevelSave save = RunnerSaveGame.GetLevel(LevelsResource, LevelIndex);
		// Checked again because the save state or camera may have changed between press and
		// release.
		if (save.Playable && SingletonMonoBehaviour<RunnerMenuCamera>.Instance.CanInteract) {
			MainAudio.PlaySound("SFX Button");
			SingletonMonoBehaviour<RunnerMenu>.Instance.SelectLevel(LevelsResource, LevelIndex);
		}
	}
}

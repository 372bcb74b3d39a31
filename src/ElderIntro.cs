/*
 * Run clears any earlier intro with Reset, then starts Intro and keeps it in routine so a later
 * Reset can halt it. Playing stays true until Intro finishes or Reset runs. Intro closes the
 * camera up on the statue, waits for a NextButton press on each line, reveals the part, and then
 * gives the map back.
 */
using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// Menu cutscene for the piece won on the first level: the elder speaks his lines in Bubble (each
/// NextButton press shows the next), then the piece appears on its statue and the map comes back.
/// </summary>
public class ElderIntro : SingletonMonoBehaviour<ElderIntro>
{
	public Gui2View Bubble;
	public TextMeshPro Text;
	public Gui2Button NextButton;

	private IEnumerator routine;

	public bool Playing { get; private set; }

	/// <summary>
	/// Halting partway through does not turn camera drag or the tree GUI back on; only the end of
	/// Intro does that.
	/// </summary>
	public void Reset()
	{
		if (routine != null) HaltCoroutine(routine);
		routine = null;
		Playing = false;
		Bubble.Hide();
	}

	public void Run(RunnerLevel level, Component part)
	{
		Reset();
		Playing = true;
		RunCoroutine(routine = Intro(part));
	}

	private IEnumerator Intro(Component part)
	{
		RunnerMenuCamera.Instance.EnableDrag = false;
		RunnerStatue statue = part.GetComponentInParent<RunnerStatue>();
		RunnerMenuCamera.Instance.CloseUpTo(GameObjectExtension.FindChild(statue.transform, "CameraCloseup").GetComponent<Camera>());
		Gui2.RunOnInstance(this, RunnerMenu.Instance.HideTreeGui);

		string[] lines = { I2.Loc.ScriptLocalization.ElderIntro1, I2.Loc.ScriptLocalization.ElderIntro2, I2.Loc.ScriptLocalization.ElderIntro3, I2.Loc.ScriptLocalization.ElderIntro4, I2.Loc.ScriptLocalization.ElderIntro5 };
		bool next = false;
		NextButton.Click = delegate() { next = true; };
		Bubble.ShowAnimated();
		foreach (string line in lines) {
			Text.text = line;
			// Cleared before each line, so a press made before this line was shown cannot skip it.
			next = false;
			while (!next) yield return TickerWait.ForUpdate();
		}
		NextButton.Click = null;
		Bubble.HideAnimated();

		// GetComponentsInChildren without true leaves out renderers on inactive children.
		foreach (Renderer renderer in part.GetComponentsInChildren<Renderer>()) {
			renderer.enabled = true;
		}
		MainAudio.PlaySound("SFX Map New Part");
		statue.transform.PlayAnimation(part.name);
		yield return TickerWait.ForAnimation(statue);

		RunnerMenu.Instance.MoveCameraToCurrentLevels();
		RunnerMenu.Instance.ShowTreeGui();
		yield return TickerWait.ForUpdate();
		RunnerMenuCamera.Instance.EnableDrag = true;
		Playing = false;
		routine = null;
	}
}

/*
 * Gives the flying boy a dive button: pressing it briefly near-stops him, then fires him straight
 * down with a particle burst and the dive animation. Activate wires the button through
 * Gui2.RunOnInstance, starts a timed tutorial until a dive has been done, and clears the Diving
 * flag whenever the boy is not flying.
 */
using System.Collections;
using UnityEngine;

public class DiveAbility : Ability
{

	#region implemented abstract members of Ability

	public const string IdStatic = "Dive";

	public override string AbilityId {
		get {
			return DiveAbility.IdStatic;
		}
	}

	#endregion
	public GameObject ParticlesPrefab;
	private GameObject particles;

	public bool Diving;

	protected override void Start ()
	{
		base.Start ();
		particles = GameObject.Instantiate (ParticlesPrefab);
		particles.SetActive (false);
	}

	public override System.Collections.IEnumerator Activate ()
	{
		Gui2.RunOnInstance (this, () => {
			Gui2.Instance.DiveView.ShowAnimated();
			Gui2.Instance.DiveView.Button.Click = () => {
                    // A dot product of .99 with straight down is about 8 degrees, so the button
                    // does nothing while he already flies nearly straight down.
                    if (BulletBoy.State == CannoneerState.Flying && Vector3.Dot(BulletBoy.trajectory.speed.normalized, Vector3.down) < .99) {
						RunCoroutine(Dive());
					}
				};

			if (!RunnerSaveGame.DiveTutorialComplete) {
				RunCoroutine(DiveTutorial());
			}
		});

		while (true) {
			if (BulletBoy.State != CannoneerState.Flying) {
				Diving = false;
			}
			yield return TickerWait.ForUpdate (TickerPriority.AfterBulletBoy);
		}
	}

	public override void Reset()
	{
		Diving = false;
		Gui2.Instance.DiveView.HideAnimated();
	}

	IEnumerator Dive() {
		Diving = true;
		BulletBoy.OverrideAnimation = true;
		BulletBoy.PlayAnimation (IdStatic);
		// Refires at 1% of the current speed, holding him almost in place for the 0.1 second
		// pause.
		BulletBoy.Fire (BulletBoy.transform.position, BulletBoy.trajectory.SpeedAtTime (GameTime.FixedTime) * .01f, Vector3.zero, Vector3.zero);
		BulletBoy.MaxRotationSpeed = 0;
		BulletBoy.flyRotation = 0;
		MainAudio.PlaySound("SFX Dive");
		yield return TickerWait.ForSeconds (.1f);
		BulletBoy.Fire (BulletBoy.transform.position, Vector3.down * 20, Vector3.zero, Vector3.down * 0);
		BulletBoy.OverrideAnimation = false;

		particles.GetComponent<ParticleSystem>().Stop();
		particles.GetComponent<ParticleSystem>().Clear();
		particles.GetComponent<ParticleSystem>().Play();
		particles.SetActive(true);
		particles.transform.position = BulletBoy.transform.position;
		// The first completed dive ends the tutorial for later activations.
		RunnerSaveGame.DiveTutorialComplete = true;

		yield return TickerWait.ForAnimation (BulletBoy.GetComponentInChildren<Animation>());
		BulletBoy.PlayAnimation ("Fly");
	}

	IEnumerator DiveTutorial() {
		Gui2.Instance.DiveTutorialView.ShowAnimated ();
		// The localization component is removed before the text is set directly, so it no longer
		// drives this label.
		GameObject.Destroy (Gui2.Instance.DiveTutorialView.Text.GetComponent<I2.Loc.Localize>());
		Gui2.Instance.DiveTutorialView.Text.text = I2.Loc.ScriptLocalization.DiveTutorialWeb;
		yield return TickerWait.ForSeconds (5);
		Gui2.Instance.DiveTutorialView.HideAnimated ();
	}


		
}

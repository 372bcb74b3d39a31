/*
 * When a PoliceMan enters this trigger, ends its chase, resets it and replaces the bat launcher
 * with the bats ending animation; a checkpoint reset swaps them back.
 */
using System.Collections;
using UnityEngine;
using DevTools;

public class RuinsPoliceManEnding : BaseMonoBehaviour
{

	public GameObject BatsAnimation;
	public GameObject BatLauncher;

	void OnTriggerEnter(Collider other)
	{
		// The PoliceMan is looked up through Cannoneer.FromCollider first, and otherwise as a
		// component on the collider's object.
		var policeMan = Cannoneer.FromCollider(other) as PoliceMan;
		if (policeMan == null)
			policeMan = other.GetComponent<PoliceMan>();
		if (policeMan != null)
			RunCoroutine(Ending(policeMan));
	}

	public override void CheckpointReset()
	{
		BatsAnimation.SetActive(false);
		BatLauncher.SetActive(true);
	}

	private IEnumerator Ending(PoliceMan policeMan)
	{
		policeMan.EndChase();
		policeMan.CheckpointReset();

		BatLauncher.SetActive(false);
		BatsAnimation.SetActive(true);
		BatsAnimation.transform.PlayAnimation("BatsEndingAnimation");
		yield break;
	}
}

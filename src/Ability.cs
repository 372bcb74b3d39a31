/*
 * Base class for abilities: each subclass supplies an id and may override the Activate coroutine
 * and Reset, whose defaults do nothing. ChooseHelmet is a shared helper that turns a remaining
 * count into a choice of one helmet object.
 */
using System.Collections;
using UnityEngine;

public abstract class Ability : BaseMonoBehaviour 
{
	[HideInInspector]
	public bool Enabled;

	public abstract string AbilityId { get; }

	[HideInInspector]
	public bool HideBulletBoy = true;

	[HideInInspector]
	public bool Visible = true;


	public virtual IEnumerator Activate()
	{
		yield break;
	}

	public virtual void Reset()
	{
	}

	public override void CheckpointReset()
	{
	}

	/// <summary>
	/// Shows exactly one helmet and deactivates the rest. For example, with 4 helmets, max 10,
	/// remaining 4 and lowLimit 2, the index is (10-4)*3/10 = 1 by integer division. A remaining of
	/// 2 or less jumps straight to the last index, 3.
	/// </summary>
	protected void ChooseHelmet(GameObject[] helmets, int remaining, int max, int lowLimit)
	{
		int helmet = 0;
		if (remaining <= lowLimit)
		{
			helmet = helmets.Length - 1;
		}
		else
		{
			helmet = (max - remaining) * (helmets.Length - 1) / max;
		}
		
		for (int j = 0; j < helmets.Length; j++)
		{
			helmets[j].SetActive(j == helmet);
		}
	}
}

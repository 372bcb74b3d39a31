/*
 * Tracks the abilities found under this object and runs them as coroutines. Awake fills the typed
 * shortcut fields and a full list. Activate adds an ability to currentAbilities and runs its
 * Activate coroutine through a wrapper; when that coroutine ends, the wrapper resets the ability
 * and removes it. Reset moves the active abilities into previousAbilities so that
 * ReActivateAbilities can start them again. At a checkpoint, the owned and equipped ability is
 * started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerUpManager : SingletonMonoBehaviour<PowerUpManager> {

	[HideInInspector]
	public DrillHeadAbility DrillHead;

	[HideInInspector]
	public BounceAbility Bouncy;
	[HideInInspector]
	public SlowMoAbility SlowMo;
	[HideInInspector]
	public DiveAbility Dive;
	[HideInInspector]
	public MultiBBAbility MultiBB;

	[HideInInspector]
	public List<Ability> currentAbilities = new List<Ability>();
	[HideInInspector]
	public List<Ability> previousAbilities = new List<Ability>();

	private List<Ability> allAbilities = new List<Ability>();

	/// <summary>
	/// Runs the action one update after the coroutine starts.
	/// </summary>
	private IEnumerator executeLater(System.Action action)
	{
		yield return TickerWait.ForUpdate(TickerPriority.First);
		action();
	}

	protected override void Awake()
	{
		base.Awake();

		foreach (var ability in GetComponentsInChildren<Ability>())
		{
			// Each typed field keeps the first child ability of its type; later matches go only
			// into allAbilities.
			DrillHead = DrillHead ?? ability as DrillHeadAbility;
			Bouncy = Bouncy ?? ability as BounceAbility;
			SlowMo = SlowMo ?? ability as SlowMoAbility;
			Dive = Dive ?? ability as DiveAbility;
			MultiBB = MultiBB ?? ability as MultiBBAbility;
			allAbilities.Add(ability);
		}
	}

	public override void CheckpointReset()
	{
		base.CheckpointReset();

		// Every ability that is owned and whose id equals the equipped id gets started.
		for (var i = 0; i < allAbilities.Count; i++)
		{
			var ability = allAbilities[i];
			if (RunnerSaveGame.PowerUpOwned(ability.AbilityId)
				&& RunnerSaveGame.PowerUpEquip == ability.AbilityId)
				Activate(ability);
		}
	}

	public void Activate(Ability ability)
	{
		// No ability starts while BulletBoy is dying or falling, and in that case it is not added
		// to currentAbilities either.
		if (BulletBoy.State == CannoneerState.Dying || BulletBoy.State == CannoneerState.Falling)
			return;

		currentAbilities.Add(ability);
		RunCoroutine(AbilityCoroutine(ability, ability.Activate()));
	}

	public void ReActivateAbilities()
	{
		for (var i = 0; i < previousAbilities.Count; i++)
		{
			Activate(previousAbilities[i]);
		}
		previousAbilities.Clear();
	}

	private IEnumerator AbilityCoroutine(Ability ability, IEnumerator coroutine)
	{
		// The one-update wait delays the ability's first step; after its coroutine finishes, the
		// ability is reset and removed.
		yield return TickerWait.ForUpdate(TickerPriority.First);
		yield return TickerWait.ForCoroutine(coroutine);
		ability.Reset();
		currentAbilities.Remove(ability);
	}

	public void Reset()
	{
		// Cleared first, so a Reset with nothing active leaves nothing to reactivate.
		previousAbilities.Clear();
		if (currentAbilities.Count == 0)
			return;

		previousAbilities.AddRange(currentAbilities);
		for (var i = 0; i < currentAbilities.Count; i++)
		{
			currentAbilities[i].Reset();
		}
		currentAbilities.Clear();
	}
}

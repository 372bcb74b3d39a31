/*
 * Singleton base whose Awake destroys a duplicate component, then reads Instance so its getter
 * runs.
 */
using System;
using UnityEngine;

public class AutoDestroySingleton<T> : SingletonMonoBehaviour<T> where T : UnityEngine.Object
{
	protected override void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(this);
		}

		var dummy = Instance;
	}

}

using UnityEngine;

/// <summary>
/// A behaviour with one instance, found in the loaded scenes on first use; it creates nothing.
/// </summary>
public class SingletonMonoBehaviour<T> : BaseMonoBehaviour where T : Object {
	public static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(T)) as T;
			}
			return instance;
		}
	}

	public static bool HasInstance() {
		return Instance != null;
	}

	public static T GetInstance() {
		return Instance;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (instance == this) {
			instance = null;
		}
	}
}

/*
 * Holds one GameObject reference that can be assigned in the Inspector.
 */
using UnityEngine;

public class PrefabSave : MonoBehaviour {
	public GameObject PrefabTarget;
}

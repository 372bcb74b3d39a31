/*
 * Marker component storing a material name; ExplodeObstacleTrigger skips renderers carrying one.
 */
using UnityEngine;

public class BakeBackup : MonoBehaviour
{
	public string Material;
}

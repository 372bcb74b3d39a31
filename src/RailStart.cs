/*
 * Declares an empty component that is marked to execute in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RailStart : MonoBehaviour {
}

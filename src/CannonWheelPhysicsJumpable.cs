/*
 * Marker component; the wheel physics lets the wheel jump only off surfaces carrying it.
 */
using UnityEngine;

public class CannonWheelPhysicsJumpable : MonoBehaviour {
}

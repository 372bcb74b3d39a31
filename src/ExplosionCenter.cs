/*
 * Empty marker component whose position Explosion uses as its origin.
 */
using UnityEngine;

public class ExplosionCenter : MonoBehaviour {
}

/*
 * Empty subclass that serves only as a distinct component type.
 */
using UnityEngine;

public class EnemyObstacle : BaseMonoBehaviour {

}

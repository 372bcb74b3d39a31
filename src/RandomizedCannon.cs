/*
 * Holds an inspector-set array of Direction values and has no behaviour of its own.
 */
using UnityEngine;

public class RandomizedCannon : MonoBehaviour {

    public Direction[] Directions;
}

/*
 * An empty marker component; BulletBoy dies falling when it touches an object carrying one.
 */
using UnityEngine;


public class Boundary : MonoBehaviour
{
}

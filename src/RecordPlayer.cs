/*
 * Declares a MonoBehaviour whose only member is a scroll position field.
 */
using DevTools;
using UnityEngine;

public class RecordPlayer : MonoBehaviour
{
	Vector2 scrollPosition;
}

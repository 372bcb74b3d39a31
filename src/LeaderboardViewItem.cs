/*
 * Holds references to one leaderboard row's picture and texts.
 */
using UnityEngine;
using TMPro;

public class LeaderboardViewItem : MonoBehaviour {
	public Renderer Picture;
	public TextMeshPro Name;
	public TextMeshPro Position;
	public TextMeshPro Score;
}

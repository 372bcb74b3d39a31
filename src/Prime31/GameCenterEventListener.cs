using UnityEngine;

namespace Prime31
{
	/// <summary>
	/// Empty MonoBehaviour with no members.
	/// </summary>
	public class GameCenterEventListener : MonoBehaviour
	{}
}

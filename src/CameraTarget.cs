using UnityEngine;

/// <summary>
/// Carries only a Priority value; this class has no behaviour of its own.
/// </summary>
public class CameraTarget : MonoBehaviour {
	public int Priority;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}

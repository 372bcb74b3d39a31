using UnityEngine;
using DevTools;

/// <summary>
/// Component with no behaviour.
/// </summary>
public class PowerUpBeacon : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}

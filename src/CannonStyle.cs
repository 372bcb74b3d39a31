using UnityEngine;

/// <summary>
/// Holds the materials that show which behaviours a cannon has. Only references are kept here.
/// </summary>
public class CannonStyle : MonoBehaviour {
    /// <summary>
    /// Material used when cannon doesn't rotate or fire automatically.
    /// </summary>
    public Material CommonMaterial;

    /// <summary>
    /// Material used when cannon is able to rotate.
    /// </summary>
    public Material RotateMaterial;

    /// <summary>
    /// Material used when cannon is able to fire automatically.
    /// </summary>
    public Material AutoMaterial;

    /// <summary>
    /// Material used when cannon is able to rotate and fire automatically.
    /// </summary>
    public Material AutoRotateMaterial;

    /// <summary>
    /// Material used when cannon is able to switch to another cannon while moving.
    /// </summary>
    public Material SwitchMaterial;

}

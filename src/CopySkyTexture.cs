using UnityEngine;

/// <summary>
/// Copies the texture of the sky camera's background renderer onto this object's material.
/// </summary>
public class CopySkyTexture : MonoBehaviour {

    /// <summary>
    /// Uses the first enabled, active camera whose culling mask is the Sky layer alone. It takes
    /// the first Renderer under that camera's parent, and nothing changes when no camera matches.
    /// </summary>
    void OnEnable() {
        foreach (Camera cam in Object.FindObjectsOfType<Camera>()) {
            if (cam.enabled &&
                cam.gameObject.activeInHierarchy &&
                cam.cullingMask == (1 << LayerMask.NameToLayer("Sky"))
                ) {
                var renderer = cam.transform.parent.GetComponentInChildren<Renderer>();
                GetComponent<Renderer>().material.mainTexture = renderer.material.mainTexture;
                break;
            }
        }
    }

    void OnDisable() {
        // Clearing on disable means that the next enable copies the texture again.
        GetComponent<Renderer>().material.mainTexture = null;
    }
}

using UnityEngine;

/// <summary>
/// A look for a scene's sections: materials that replace the ones of the same name.
/// </summary>
public class SceneStyle : MonoBehaviour {
	public Material[] Materials;

	public void Apply(GameObject target) {
		foreach (var r in target.GetComponentsInChildren<Renderer>(true)) {
			foreach (var m in Materials) {
				if (r.sharedMaterial != null && r.sharedMaterial.name == m.name) {
					r.sharedMaterial = m;
				}
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// Abstract component base requiring subclasses to implement Regenerate.
/// </summary>
public abstract class GeneratorBehaviour : MonoBehaviour {

    public abstract void Regenerate();

}

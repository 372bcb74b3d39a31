/*
 * Editor-mode component whose Start calls UpdateGeneratedRushes when the game is not playing,
 * while destroyRushes clears previously generated rush children by name.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RushGenerator : MonoBehaviour {

    public GameObject Prefab;
    [Range(0, 100)]
    public float Offset;
    [Range(0, 10)]
    public float Time;
    [Range(0, 8)]
    public int Count = 1;
    [Range(1, 100)]
    public float Separation = 15;
    public float[] Separations;

    // Use this for initialization
    void Start () {
        if (!Application.isPlaying) {
            UpdateGeneratedRushes();
        }
    }

    /// <summary>
    /// Removes every unnumbered GeneratedRush, then numbered ones from Count upward until the first
    /// missing index, so those below Count are kept.
    /// </summary>
    protected void destroyRushes() {
        while(true) {
            Component c = this.FindChild("GeneratedRush");
            if (c == null) {
                break;
            }
            DestroyImmediate(c.gameObject);
        }
        int i = Count;
        while(true) {
            Component c = this.FindChild("GeneratedRush" + i);
            if (c == null) {
                break;
            }
            DestroyImmediate(c.gameObject);
            i++;
        }
    }

    public void UpdateGeneratedRushes() {
    }
}

/*
 * Draws an immediate-mode debug panel on every GUI pass. A row of buttons pauses or resumes, steps
 * a single frame, and switches between half speed and normal speed through GameTime. Below the
 * row, a box shows how many cannons are active in the hierarchy.
 */
using UnityEngine;

public class DebugHUD : MonoBehaviour
{
    void OnGUI ()
    {
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        if(GameTime.Paused) {
            if(GUILayout.Button("Resume")) {
                GameTime.Resume();
            }
        } else {
            if(GUILayout.Button("Pause")) {
                GameTime.Pause();
            }
        }

        if(GUILayout.Button("Step")) {
            GameTime.Step();
        }

        if(GameTime.IsSlow) {
            if(GUILayout.Button("Normal")) {
                GameTime.NormalSpeed(SlowMoPriority.Highest);
            }
        } else {
            if(GUILayout.Button("Slow")) {
                GameTime.Slow(0.5f, SlowMoPriority.Highest);
            }
        }
        
        GUILayout.EndHorizontal();

        // The count is rebuilt on each OnGUI call, and cannons whose game objects are inactive in
        // the hierarchy are skipped.
        int count = 0;
        foreach(Cannon c in CannonManager.Instance.Cannons) {
            if(c.gameObject.activeInHierarchy) {
                ++count;
            }
        }

        GUILayout.Box("Active cannons: " + count);

        GUILayout.EndVertical();
    }
}

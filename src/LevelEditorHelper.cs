/*
 * On start, survives scene loads, passes its level index and resource name to Runner, and loads
 * the RunnerLevel scene.
 */
using UnityEngine;

public class LevelEditorHelper : MonoBehaviour
{

    public int LoadLevel = 0;
    public string LoadResource = null;
    
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        Runner.NextLoadResource = LoadResource;
        Runner.NextLoadLevel = LoadLevel;
        Application.LoadLevel("RunnerLevel");
    }
}

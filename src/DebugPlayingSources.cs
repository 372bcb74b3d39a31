/*
 * Snapshots the playing audio sources into Sources at Start and whenever A is released, so they
 * can be inspected.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Debug component that lists the audio sources currently playing.
/// </summary>
public class DebugPlayingSources : MonoBehaviour {

    public AudioSource[] Sources;

    // Use this for initialization
    void Start () {
        ListSources();
    }
	
    void Update() {
        if (Input.GetKeyUp(KeyCode.A)) {
            ListSources();
        }
    }

	void ListSources() {
        // This is a snapshot; sources that start or stop later are not reflected until the next
        // refresh.
        Sources = FindObjectsOfType(typeof(AudioSource)).OfType<AudioSource>().Where(a=>a.isPlaying).ToArray();
    }


}

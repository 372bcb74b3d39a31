/*
 * Loads RunnerLevelsMenu through the LoadingScreen singleton when any collider enters this
 * trigger.
 */
using UnityEngine;

public class TeaserEnd : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        SingletonMonoBehaviour<LoadingScreen>.Instance.LoadLevel("RunnerLevelsMenu");
    }
}

/*
 * Stops its audio source at start and plays it only once the loading view has closed, checking
 * once per update.
 */
using UnityEngine;
using System.Collections;

public class MusicPlayAfterLoading : BaseMonoBehaviour {

    protected override void Start() {
        GetComponent<AudioSource>().Stop();

        RunCoroutine( StartAfterLoad() );
    }

    IEnumerator StartAfterLoad() {
        while ( Gui2.Instance.LoadingView.Visible ) {
            yield return TickerWait.ForUpdate( TickerPriority.First );
        }

        GetComponent<AudioSource>().Play();
    }
}

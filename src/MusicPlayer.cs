/*
 * Plays each clip in Queue once, in order, then cycles through Loop without gaps by alternating
 * between two audio sources it creates. One source plays while the other is scheduled on the audio
 * DSP clock to start exactly when it ends; a coroutine on the global ticker swaps them once the
 * playing one stops and schedules the clip after. Playback starts after the loading view closes
 * unless PlayAfterLoadingScreen is off. Restart replaces any running play coroutine with a fresh
 * one.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class MusicPlayer : SingletonMonoBehaviour<MusicPlayer> {

    public bool PlayAfterLoadingScreen = true;

    public AudioClip[] Queue = new AudioClip[0];
    public AudioClip[] Loop = new AudioClip[0];
    // The mixer group the music plays through, so that the mixer's music volume (the music setting) reaches it.
    public UnityEngine.Audio.AudioMixerGroup Output;

    int loopIndex;
    IEnumerator playCoroutine;
    AudioSource current;
    AudioSource next;
    double nextStartTime;

    protected override void Start() {
        current = this.gameObject.AddComponent<AudioSource>();
        current.playOnAwake = false;
        next = this.gameObject.AddComponent<AudioSource>();
        next.playOnAwake = false;
        current.outputAudioMixerGroup = next.outputAudioMixerGroup = Output;

        if ( PlayAfterLoadingScreen ) {
            RunCoroutine( StartAfterLoad() );
        } else {
            Restart();
        }
    }

    IEnumerator StartAfterLoad() {
        while ( Gui2.Instance.LoadingView.Visible ) {
            yield return TickerWait.ForUpdate( TickerPriority.First );
        }

        Restart();
    }

    public void Restart() {
        // Stopping the old coroutine first keeps two coroutines from swapping and scheduling the
        // same sources.
        GlobalTicker.Stop( playCoroutine );
        playCoroutine = PlayCoroutine();
        GlobalTicker.Run( playCoroutine );
    }

    IEnumerator PlayCoroutine() {
        yield return TickerWait.ForSeconds( 0.3f, TickerPriority.First );

        current.clip = CurrentClip();
        var currentStartTime = AudioSettings.dspTime;
        current.PlayScheduled( currentStartTime );

        next.clip = NextClip();
        // Start times accumulate from a single DSP timestamp, so each clip begins at the previous
        // clip's end rather than at the frame that notices it stopped.
        nextStartTime = currentStartTime + current.clip.length;
        next.PlayScheduled( nextStartTime );

        while ( true ) {
            yield return TickerWait.ForUpdate( TickerPriority.First );

            if ( !current.isPlaying ) {
                var temp = current;
                current = next;
                next = temp;

                MoveToNextClip();
                // Nothing follows the last queued clip when Loop is empty: the playback ends.
                if ( current.clip == null ) yield break;

                next.clip = NextClip();
                nextStartTime += current.clip.length;
                next.PlayScheduled( nextStartTime );
            }
        }
    }

    public void Stop() {
        current.Stop();
        current.clip = null;

        next.Stop();
        next.clip = null;

        GlobalTicker.Stop( playCoroutine );
    }

    AudioClip CurrentClip() {
        if ( Queue.Length > 0 ) {
            return Queue[0];
        } else if ( loopIndex < Loop.Length ) {
            return Loop[loopIndex];
        }

        return null;
    }

    AudioClip NextClip() {
        if ( Queue.Length > 1 ) {
            return Queue[1];
        } else if ( Loop.Length > 0 ) {
            // Example with Queue [A, B] and Loop [L1, L2]: A plays with B scheduled; after A,
            // Queue is [B] and L1 follows; after B, Queue is empty and loopIndex is still 0 while
            // L1 plays, so L2 comes next.
            return Queue.Length > 0 ? Loop[0] : Loop[( loopIndex + 1 ) % Loop.Length];
        }

        return null;
    }

    void MoveToNextClip() {
        if ( Queue.Length > 0 ) {
            Queue = Queue.Skip( 1 ).ToArray();
        } else if ( Loop.Length > 0 ) {
            loopIndex = ( loopIndex + 1 ) % Loop.Length;
        }
    }
}

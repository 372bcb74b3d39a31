/*
 * A pickup grabbed on BulletBoy's first entry while Runner has no piece grabbed: it flags the
 * grab, plays the grab sound and sequence, briefly slows game time and shows the grab view, then
 * deactivates once the sequence ends.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class PiecePlaceholder : BaseMonoBehaviour {

    public Flux.FSequence GrabSequence;

    public override void CheckpointReset() {
        base.CheckpointReset();
        // The component also runs in the editor, so the reset only touches the object in play
        // mode.
        if ( Application.isPlaying ) {
            gameObject.SetActive( true );
            GrabSequence.Stop();
            GrabSequence.SetCurrentFrame( 0 );
        }
    }

    void OnTriggerEnter( Collider other ) {
        if ( !Runner.Instance.PieceGrabbed && Cannoneer.FromCollider( other ) == BulletBoy ) {
            Runner.Instance.PieceGrabbed = true;
            MainAudio.PlaySound( "SFX Grab Chest" );
            RunCoroutine( GrabCoroutine() );
        }
    }

    IEnumerator GrabCoroutine() {
        GrabSequence.Stop();
        GrabSequence.Play();

        GameTime.Slow( 0.1f, SlowMoPriority.Highest );

        Gui2.Instance.GrabPieceView.ShowAnimated();
        
        yield return TickerWait.ForSeconds( 0.12f, TickerPriority.First );
        GameTime.NormalSpeed( SlowMoPriority.Highest );

        while ( GrabSequence.IsPlaying ) {
            yield return TickerWait.ForUpdate( TickerPriority.First );
        }

        gameObject.SetActive( false );
    }
}

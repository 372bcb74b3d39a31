using UnityEngine;

namespace Flux {
    /// <summary>
    /// Flux track whose preview may be toggled and created, though creating and clearing it do
    /// nothing.
    /// </summary>
    public class FLegacyAnimationTrack : FTrack {

        public override bool CanTogglePreview() {
            return true;
        }

        public override void CreatePreview() {
        }

        public override void ClearPreview() {
        }

        public override bool CanCreatePreview() {
            return true;
        }
    }
}

/*
 * An interactive object holding one display object per button state.
 */
using UnityEngine;

namespace FlashSubstitutes.flash.display
{
    public class FlashSimpleButton : FlashInteractiveObject
    {
        public FlashDisplayObject upState, overState, downState;
    }
}

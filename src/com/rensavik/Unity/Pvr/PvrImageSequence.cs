/*
 * Plays the sequence on a UI RawImage by showing each atlas texture in turn and moving a uvRect
 * window over its sprites. For each frame it resizes and offsets a container instead of creating
 * sprites.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace com.rensavik.Unity.Pvr {
    internal class PvrImageSequence : AbstractPvrSequence {
        // Inspector variables
        [SerializeField] 
        private RawImage image;
        [SerializeField] 
        private RectTransform containerTransform;

        public override event System.Action OnLoopPointReached;

        private bool isOriginalPositionSet;

        protected override IEnumerator Play() {
            isOriginalPositionSet = true;

            do {
                foreach( var (atlasXml, atlasTexture) in Atlases ) {
                    image.texture = atlasTexture;
                    foreach( var spriteXml in atlasXml.Sprites ) {
                        containerTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, spriteXml.W);
                        containerTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, spriteXml.H);
                        containerTransform.localPosition = Vector3.right * spriteXml.OCX + Vector3.up * spriteXml.OCY;
                        // Pixel rectangles are normalised by the atlas size: in a 1024x512 atlas,
                        // a sprite at x 256, y 128 that is 256 wide and 128 high gives uvRect
                        // 0.25, 0.25, 0.25, 0.25.
                        image.uvRect = new Rect((float)spriteXml.X / atlasXml.Width, 
                                                (float)spriteXml.Y / atlasXml.Height, 
                                                (float)spriteXml.W / atlasXml.Width, 
                                                (float)spriteXml.H / atlasXml.Height);
                        yield return Wait;
                    }
                }
                // Raised after every full pass; with Loop false the coroutine ends after one pass.
                OnLoopPointReached?.Invoke();
            } while (Loop);
        }

        public override void Stop() {
            if( IsRunning ) {
                if( isOriginalPositionSet ) {
                    isOriginalPositionSet = false;
                }
                // Cleared while running, before base.Stop may destroy the texture it shows.
                image.texture = null;
            }
            base.Stop();
        }
    }
}

/*
 * Shows the sequence in a RawImage. The image's texture switches to each atlas in turn, and for
 * every sprite a container RectTransform is sized and moved to the sprite's size and offset while
 * uvRect points at the sprite's region. Frames advance once per Wait, OnLoopPointReached fires
 * after each full pass, and the pass repeats while Loop holds.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace com.rensavik.Unity.Ktx2
{
    /// <summary>
    /// Egyetlen Ktx vagy több texture atlast képes kezelni.
    /// </summary>
    class Ktx2ImageSequence : AbstractKtx2Sequence
    {
        [SerializeField]
        private RawImage image;

        [SerializeField]
        private RectTransform containerTransform;

        private bool isOriginalPositionSet = false;

        public override event Action OnLoopPointReached;

        /// <summary>
        /// Sequentially goes through all the frames of all the atlases.
        /// </summary>
        protected override IEnumerator Play()
        {
            isOriginalPositionSet = true;

            do
            {
                foreach (var (atlasXml, atlasTexture) in Atlases)
                {
                    image.texture = atlasTexture;

                    foreach (var spriteXml in atlasXml.Sprites)
                    {
                        containerTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, spriteXml.W);
                        containerTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, spriteXml.H);
                        containerTransform.localPosition = Vector3.right * spriteXml.OCX + Vector3.up * spriteXml.OCY;

                        // The pixel rect is divided by the atlas size to get UV coordinates:
                        // x=128, y=0, w=64, h=32 on a 256×128 atlas gives (0.5, 0, 0.25, 0.25).
                        image.uvRect = new Rect((float)spriteXml.X / atlasXml.Width, (float)spriteXml.Y / atlasXml.Height,
                            (float)spriteXml.W / atlasXml.Width, (float)spriteXml.H / atlasXml.Height);

                        yield return Wait;
                    }
                }

                OnLoopPointReached?.Invoke();
            }
            while (Loop);
        }

        public override void Stop()
        {
            if (IsRunning)
            {
                if (isOriginalPositionSet)
                {
                    isOriginalPositionSet = false;
                }

                // Clears the displayed atlas, only while running, before the base Stop releases or
                // destroys the textures.
                image.texture = null;
            }

            base.Stop();
        }
    }
}

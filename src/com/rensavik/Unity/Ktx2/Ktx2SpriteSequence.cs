/*
 * Shows the sequence on a SpriteRenderer. One Sprite is built for each sprite entry of every
 * atlas, in atlas then sprite order, and the sprites are then assigned one at a time with Wait
 * between frames; OnLoopPointReached is raised after each pass, which repeats while Loop holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.rensavik.Unity.Ktx2
{
    /// <summary>
    /// Egyetlen Ktx vagy több texture atlast képes kezelni.
    /// </summary>
    class Ktx2SpriteSequence : AbstractKtx2Sequence
    {
        [SerializeField]
        private SpriteRenderer spriteRenderer;

        public override event Action OnLoopPointReached;

        protected override IEnumerator Play()
        {
            // Collect all sprites into a new list
            var sprites = new List<Sprite>();
            if (sprites.Any() == false)
            {
                foreach (var (atlasXml, atlasTexture) in Atlases)
                {
                    foreach (var spriteXml in atlasXml.Sprites)
                    {
                        var rect = new Rect(spriteXml.X, spriteXml.Y, spriteXml.W, spriteXml.H);

                        // The offset divided by the size shifts the pivot from the centre, so
                        // OCX=10 with W=100 gives an x pivot of 0.4. At 1 pixel per unit, a frame
                        // is as many world units wide as it is pixels wide.
                        var sprite = Sprite.Create(atlasTexture, rect, new Vector2(0.5f - spriteXml.OCX / spriteXml.W, 0.5f + spriteXml.OCY / spriteXml.H), 1f, 0, SpriteMeshType.FullRect);
                        sprites.Add(sprite);
                    }

                }
            }
            do
            {
                // Play them all
                foreach (var sprite in sprites)
                {
                    spriteRenderer.sprite = sprite;

                    yield return Wait;
                }

                // Signal end of one pass
                OnLoopPointReached?.Invoke();
            }
            while (Loop);
        }

        public override void Stop()
        {
            if (IsRunning)
            {
                spriteRenderer.sprite = null;
            }

            base.Stop();
        }
    }
}

/*
 * Plays the sequence on a SpriteRenderer by cutting one Sprite per atlas entry and swapping them
 * at the frame rate. When caching, the sprite list comes from PvrSpritesCache keyed by the XML
 * URL, so sprites built once are reused by later plays of that URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using UnityEngine;

namespace com.rensavik.Unity.Pvr {
    internal class PvrSpriteSequence : AbstractPvrSequence {
        // Inspector variables
        [SerializeField] 
        private SpriteRenderer spriteRenderer;

        private PvrSpritesCache spritesCache;
        public override event System.Action OnLoopPointReached;

        public override void Run() {
            base.Run();
            spritesCache = Convergence.Ask<PvrSpritesCache>();
            if(spritesCache == null)
                Debug.LogError("PvrSpritesCache not found, sorry, working without.");
        }

        protected override IEnumerator Play() {
            List<Sprite> sprites;
            
            // The cache returns the list it stores, so sprites added below fill the cache, and a
            // non-empty list skips creation.
            if(Cache && spritesCache != null)
                sprites = spritesCache.GetSpritesForUrl(XmlUrl);
            else 
                sprites = new List<Sprite>();

            if( !sprites.Any() ) {
                foreach( var (atlasXml, atlasTexture) in Atlases ) {
                    foreach( var spriteXml in atlasXml.Sprites ) {
                        var rect = new Rect(spriteXml.X, spriteXml.Y, spriteXml.W, spriteXml.H);
                        // The pivot shifts the centre by the offsets: for W 200 and OCX 20 the x
                        // pivot is 0.5 - 0.1 = 0.4, and for H 100 and OCY 10 the y pivot is 0.6; 1
                        // pixel per unit makes one texel one world unit.
                        var sprite = Sprite.Create(atlasTexture, rect,
                                                   new Vector2(0.5f - spriteXml.OCX / spriteXml.W,
                                                               0.5f + spriteXml.OCY / spriteXml.H),
                                                   1f, 0, SpriteMeshType.FullRect);
                        sprites.Add(sprite);
                    }
                }
            }
            
            do {
                foreach( var sprite in sprites ) {
                    spriteRenderer.sprite = sprite;
                    yield return Wait;
                }
                OnLoopPointReached?.Invoke();
            } while (Loop);
        }

        public override void Stop() {
            if( IsRunning ) {
                spriteRenderer.sprite = null;
            }
            base.Stop();
        }
    }
}

/*
 * Keeps one shared sprite list per XML URL for PvrSpriteSequence.
 */
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using UnityEngine;

namespace com.rensavik.Unity.Pvr {
    internal class PvrSpritesCache : ConvergedMonoBehaviour {
        private Dictionary<string, List<Sprite>> spritesCacheByUrl;
        
        protected override void Awake() {
            base.Awake();
            spritesCacheByUrl = new Dictionary<string, List<Sprite>>();
        }

        /// <summary>
        /// Returns the stored list itself, adding an empty one on the first request for a URL, so
        /// callers fill the cache by adding to what they get.
        /// </summary>
        public List<Sprite> GetSpritesForUrl(string url) {
            List<Sprite> sprites;
            
            if(spritesCacheByUrl.ContainsKey(url))
                sprites = spritesCacheByUrl[url];
            else {
                sprites = new List<Sprite>();
                spritesCacheByUrl.Add(url, sprites);
            }

            return sprites;
        }
    }
}

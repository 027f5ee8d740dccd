/*
 * Bundles the URL, flags and success and error callbacks for one texture request, passed whole to
 * the RunData overload of GetRemoteTextureAsync.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Abstractions.TexturesFactory {
    public struct RunData {
        public string Url;
        public string CacheBreaker;
        public bool DontManageTexture;
        public bool MarkTextureNonReadable;
        public Action<Texture2D> TextureHandler;
        public Action ErrorHandler;
    }
}

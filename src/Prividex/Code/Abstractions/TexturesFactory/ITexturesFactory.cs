/*
 * Contract for asynchronous remote texture requests: each call returns an int id that
 * AbortGetTexture accepts, and textures can be handed back through ReturnTextureToFactory.
 */
using UnityEngine;

namespace Prividex.Code.Abstractions.TexturesFactory {
    public interface ITexturesFactory {
        int GetRemoteTextureAsync(string url, System.Action<Texture2D> textureHandler);
        int GetRemoteTextureAsync(string url, System.Action<Texture2D> textureHandler, string cacheBreaker);
        int GetRemoteTextureAsync(RunData runData);
        void AbortGetTexture(int id);
        void ReturnTextureToFactory(Texture2D texture);
    }
}

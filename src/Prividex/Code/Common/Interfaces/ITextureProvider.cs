using System;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces
{
    /// <summary>
    /// Loads remote images into textures; every handler waiting on the same URL gets the same texture.
    /// </summary>
    public interface ITextureProvider
    {
        void GetRemoteTextureAsync(string url, Action<Texture2D> textureReadyHandler, bool cache = false);
        void GetRemoteTextureAsync(string url, Action<Texture2D> textureReadyHandler, Action<string> errorHandler, bool cache = false);
        void GetRemoteTextureAsync(string url, Action<Texture2D> textureReadyHandler, Action<string> errorHandler, bool cache, bool nonReadable);
        void RemoveTextureReadyHandler(Action<Texture2D> textureReadyHandler);
    }
}

using System;
using UnityEngine;

namespace com.rensavik.Unity.Pvr.Abstractions
{
    /// <summary>
    /// Fetches PVR textures; a handler added by GetRemoteTextureAsync can be taken back before it is called.
    /// </summary>
    public interface IPvrTextureProvider
    {
        void GetRemoteTextureAsync(string url, Action<Texture2D> textureHandler, bool cache);
        void RemoveTextureReadyHandler(Action<Texture2D> onTextureReadyHandler);
    }
}

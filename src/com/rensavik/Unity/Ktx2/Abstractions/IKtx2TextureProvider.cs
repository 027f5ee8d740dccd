/*
 * Declares a contract for requesting a Texture2D by URL via callback, plus int-keyed handler
 * removal.
 */
using System;

using UnityEngine;

namespace com.rensavik.Unity.Ktx2.Abstractions
{
    public interface IKtx2TextureProvider
    {
        int GetRemoteTextureAsync(string url, Action<Texture2D> textureHandler);

        void RemoveTextureReadyHandler(int id);
    }
}

/*
 * Hands out texture-request ids from a counter: the first call returns 1 and each later call the
 * next number. RemoveTextureReadyHandler takes such an id.
 */
using System;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Ktx2.Abstractions;
using UnityEngine;

namespace com.rensavik.Unity.Ktx2
{
    internal class Ktx2TextureProvider : ConvergedMonoBehaviour, IKtx2TextureProvider
    {
        private int currentId;

        private int GetNewId() { return ++currentId; }

        public int GetRemoteTextureAsync(string url, Action<Texture2D> textureHandler)
        {
            return GetNewId();
        }

        public void RemoveTextureReadyHandler(int id)
        {
        }
    }
}

using System;
using UnityEngine;

namespace com.rensavik.Unity.UI.DisposableImage.Abstractions
{
    /// <summary>
    /// Abstract MonoBehaviour base so a concrete image component can be referenced as one
    /// serialized field type while sources vary; subclasses must implement both setters, and the
    /// blocker hooks default to null, so implementations must treat them as optional and only pair
    /// a deactivate call with an earlier activate.
    /// </summary>
    public abstract class AbstractDisposableImage : MonoBehaviour, IDisposableImage
    {

        /// <summary>
        /// Sets the disposable image with a local <see cref="Texture2D"/>
        /// </summary>
        /// <param name="texture2D">Texture to set disposable image</param>
        /// <param name="disposeTexture">
        ///     delegate with the responsability to dispose textures to avoid memory leaks
        ///     <para>e.g. (a) => Destroy(a)</para>
        /// </param>
        public abstract void SetTexture(Texture2D texture2D, Action<Texture2D> disposeTexture);

        ///  <summary>
        ///  Sets the disposable image from a remote source downloading a <see cref="Texture2D"/>
        ///  </summary>
        ///  <param name="url">Url source to be downloaded</param>
        ///  <param name="fetchTexture">delegate with the responsability to download remote source to a <see cref="Texture2D"/></param>
        ///  <param name="disposeTexture">
        ///      delegate with the responsability to dispose textures to avoid memory leaks
        ///     <para>e.g. (a) => Destroy(a)</para>
        ///  </param>
        ///  <param name="activateBlocker">delegate with the responsability to activate a blocker once fetching has started</param>
        ///  <param name="deactivateBlocker">delegate with the responsability to deactivate a blocker once fetching is done</param>
        public abstract void SetTextureFromRemote(string url, IDisposableImage.FetchTexture fetchTexture,
            Action<Texture2D> disposeTexture, Action activateBlocker = null, Action deactivateBlocker = null);
    }
}

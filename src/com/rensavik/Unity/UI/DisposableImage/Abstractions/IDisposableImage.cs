using System;
using UnityEngine;

namespace com.rensavik.Unity.UI.DisposableImage.Abstractions
{
    /// <summary>
    /// Disposable Image Abstraction to decouple core dispose image
    /// from sources based implementation e.g FromRemote, FromStorage, FromCode, etc
    /// </summary>
    public interface IDisposableImage
    {

        /// <summary>
        /// Sets the disposable image with a local <see cref="Texture2D"/>
        /// </summary>
        /// <param name="texture2D">Texture to set disposable image</param>
        /// <param name="disposeTexture">
        ///     delegate with the responsability to dispose textures to avoid memory leaks
        ///     <para>e.g. (a) => Destroy(a)</para>
        /// </param>
        void SetTexture(Texture2D texture2D, Action<Texture2D> disposeTexture);

        /// <summary>
        /// Sets the disposable image from a remote source downloading a <see cref="Texture2D"/>
        /// </summary>
        /// <param name="url">Url source to be downloaded</param>
        /// <param name="fetchTexture">delegate with the responsability to download remote source to a <see cref="Texture2D"/></param>
        /// <param name="disposeTexture">
        ///     delegate with the responsability to dispose textures to avoid memory leaks
        ///    <para>e.g. (a) => Destroy(a)</para>
        ///</param>
        /// <param name="activateBlocker">delegate with the responsability to activate a blocker once fetching has started</param>
        /// <param name="deactivateBlocker">delegate with the responsability to deactivate a blocker once fetching is done</param>
        void SetTextureFromRemote(string url, FetchTexture fetchTexture,
            Action<Texture2D> disposeTexture, Action activateBlocker = null, Action deactivateBlocker = null);

        /// <summary>
        /// Delegate to map from url source to <see cref="Texture2D"/> based on: <br/>
        /// <b>Callback response GET from url:</b>
        /// <code>
        /// (url, callback) => StartCoroutine(requestTexture(UnityWebRequestTexture.GetTexture(url), callback))
        ///
        /// private IEnumerator requestTexture(UnityWebRequest webRequestTexture, Action&lt;Texture2D&gt; callback)
        /// {
        ///     yield return webRequestTexture.SendWebRequest();
        ///     callback(DownloadHandlerTexture.GetContent(webRequestTexture));
        /// }
        /// </code>
        /// </summary>
        /// <param name="url">Url source to be downloaded</param>
        /// <param name="textureCallback">Callback on finish downloading texture</param>
        delegate void FetchTexture(string url, Action<Texture2D> textureCallback);
    }
}

/*
 * Wraps the clan registration calls to a server-side XML endpoint on the main host. It covers
 * loading the registration info, checking a title word, sending, saving or cancelling a request,
 * getting an upload token, uploading an image, and loading remote textures. Its public methods
 * must not run before Start, because the provider fields stay null until Start has resolved them.
 * Most calls go through XmlDataProvider.FetchAsync with a callback that hands the parsed document
 * or its root to the caller, and they share HandleError for failures. Image upload instead runs
 * its own UnityWebRequest in a coroutine with a caller-supplied error callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Xml;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ZenbeRix.TownHall.Scripts.TownHallRegistration
{
    public class TownHallRegistrationDataProvider : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Every texture returned by LoadTextureData is kept here, so ClearLoadedTextures can
        /// destroy it later.
        /// </summary>
        private List<Texture2D> _loadedTextures = new();

        private IMainHostNameProvider mainProvider;
        private IStaticsHostUrlProvider _staticsProvider;
        private XmlDataProvider xmlProvider;
        private ITexturesFactory textureFactory;

        /// <summary>
        /// Resolves all four services from Convergence once, when Unity starts this component.
        /// </summary>
        private void Start()
        {
            mainProvider        = Convergence.Ask<IMainHostNameProvider>();
            _staticsProvider    = Convergence.Ask<IStaticsHostUrlProvider>();
            xmlProvider         = Convergence.Ask<XmlDataProvider>();
            textureFactory      = Convergence.Ask<ITexturesFactory>();
        }

        public void LoadClanInfoData(Action<TownHallXmlStructures.TownHallRegistrationDataRoot> handler)
        {
            var url = $"{mainProvider.GetMainHostUrl()}xml/heraldxml.php?t=info";
            xmlProvider.FetchAsync(url, xDocument =>
            {
                // XmlSerializer maps the whole response document onto the root type, so the
                // response must match that type's XML shape before the handler sees any data.
                var root = (TownHallXmlStructures.TownHallRegistrationDataRoot)new XmlSerializer
                    (typeof (TownHallXmlStructures.TownHallRegistrationDataRoot)).Deserialize (xDocument.CreateReader ());
                
                handler.Invoke(root);
            }, HandleError, false);
        }

        public void CheckTitleForCenzure(string word, Action<XElement> handler)
        {
            // A null word becomes an empty string before escaping, and EscapeDataString
            // percent-encodes the rest, so "a b" is sent as "a%20b".
            var url = $"{mainProvider.GetMainHostUrl()}xml/heraldxml.php?t=wordcheck&word_check={Uri.EscapeDataString(word ?? string.Empty)}";
            xmlProvider.FetchAsync(url, xDocument =>
            {
                handler.Invoke(xDocument.Root);
            }, HandleError, false);
        }

        public void SendRequest(Dictionary<string,string> data, Action<XElement> handler)
        {
            var url = $"{mainProvider.GetMainHostUrl()}xml/heraldxml.php?t=save&clan_action_send=1";
            // Unlike the single-URL calls, this one passes the form dictionary and no trailing
            // false argument to FetchAsync.
            xmlProvider.FetchAsync(url, data, xDocument =>
            {
                handler.Invoke(xDocument.Root);
            }, HandleError);
        }
        public void SaveRequest(Dictionary<string,string> data, Action<XElement> handler)
        {
            // Differs from SendRequest only in the clan_action_save flag in the query string.
            var url = $"{mainProvider.GetMainHostUrl()}xml/heraldxml.php?t=save&clan_action_save=1";
            xmlProvider.FetchAsync(url, data, xDocument =>
            {
                handler.Invoke(xDocument.Root);
            }, HandleError);
        }
        public void CanselRequest(Action<XElement> handler)
        {
            var url = $"{mainProvider.GetMainHostUrl()}xml/heraldxml.php?t=save&clan_action_cancel=1";
            xmlProvider.FetchAsync(url, xDocument =>
            {
                handler.Invoke(xDocument.Root);
            }, HandleError, false);
        }
        public void GetLoadImageToken(Action<XElement> handler)
        {
            // The token from this reply is what LoadImageToServer expects as its token argument,
            // where it becomes uploadToken.
            var url = $"{mainProvider.GetMainHostUrl()}xml/heraldxml.php?t=getToken";
            xmlProvider.FetchAsync(url, xDocument =>
            {
                handler.Invoke(xDocument.Root);
            }, HandleError, false);
        }

        /// <summary>
        /// Sends the bytes as one multipart section named "Filedata" with a PNG content type;
        /// isArms picks the save_graphics or save_icon endpoint.
        /// </summary>
        public void LoadImageToServer(bool isArms, string token, byte[] data, Action<XElement> handler, Action<string> errorHandler)
        {
            var formData = new List<IMultipartFormSection>
            {
                new MultipartFormFileSection("Filedata", data, "name.png", "image/png")
            };

            StartCoroutine(doUpload());

            IEnumerator doUpload()
            {
                // For example, isArms true and token "abc" produce a query of
                // t=save_graphics&uploadToken=abc.
                string url = $"{mainProvider.GetMainHostUrl()}xml/heraldxml.php?t={(isArms ? "save_graphics&" : "save_icon&")}uploadToken={token}";
                var request = UnityWebRequest.Post(url, formData);
                yield return request.SendWebRequest();
                // On a network or HTTP error only errorHandler runs, and the null-conditional call
                // allows it to be omitted; handler is not called.
                if (request.isNetworkError || request.isHttpError)
                {
                    errorHandler?.Invoke(request.error);
                    request.Dispose();
                }
                else
                {
                    var text = request.downloadHandler.text;

                    // An empty or whitespace body gives a null document, so the handler then
                    // receives null instead of a parse exception being thrown.
                    var xDoc = string.IsNullOrWhiteSpace(text) ? null : XDocument.Parse (text);
                    // The body text has already been read, so the request can be disposed before
                    // the handler runs.
                    request.Dispose();
                    handler.Invoke(xDoc?.Root);
                }
            }
        }
        
        /// <summary>
        /// Path is appended straight to the statics host URL; cache false sets DontManageTexture on
        /// the texture factory request.
        /// </summary>
        public void LoadTextureData(Image img, string path, bool cache = true)
        {
            var url = $"{_staticsProvider.GetStaticsHostUrl()}{path}";
            var runData = new RunData
            {
                Url = url,
                TextureHandler = texture =>
                {
                    // The texture is recorded even when img is null, so ClearLoadedTextures still
                    // destroys it.
                    _loadedTextures.Add(texture);
                            
                    if(img != null)
                    {
                        var width   = texture.width;
                        var height  = texture.height;
                        // The sprite spans the whole texture with a centered pivot; for a 64x32
                        // texture the rect is (0,0,64,32).
                        var rect    = new Rect(0,0,width,height);
                        var pivot   = new Vector2(0.5f,0.5f);

                        img.sprite = Sprite.Create(texture, rect, pivot);
                        img.gameObject.SetActive(true);
                    }

                },
                DontManageTexture = !cache
            };
            textureFactory.GetRemoteTextureAsync(runData);
        }

        public void ClearLoadedTextures()
        {
            // Textures that were already destroyed compare equal to null in Unity and are skipped.
            foreach (var texture in _loadedTextures)
                if(texture != null)
                    Destroy(texture);
        }

        public void SendExitSignal(string linc, Action<XElement> handler)
        {
            // linc is appended as-is to the main host URL, so it must be a path relative to that
            // host.
            var url = $"{mainProvider.GetMainHostUrl()}{linc}";
            xmlProvider.FetchAsync(url, xDocument =>
            {
                handler.Invoke(xDocument.Root);
            }, HandleError, false);
        }
        
        /// <summary>
        /// The shared failure callback only logs the error; the caller's handler is never invoked
        /// on failure.
        /// </summary>
        private void HandleError(string error = "")
        {
            Debug.LogError($"XML document  failed to load, sorry. {error}");
        }
    }
}

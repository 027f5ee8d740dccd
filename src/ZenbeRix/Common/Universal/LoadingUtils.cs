/*
 * Wraps remote loading through the shared loaders on Shortcuts, reporting through caller callbacks
 * rather than return values. XML requests go to the main host and are deserialised into caller
 * types, while textures and playback sources come from the static host. The exit request reads its
 * path from the loaded game model.
 */
using System;
using System.Linq;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.PvrSequence.Abstractions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace ZenbeRix.Common.Universal
{
    public static class LoadingUtils
    {
        /// <summary>
        /// Fetches XML from the main host, with url appended directly to its base, and deserialises
        /// the root into T. With isDebugable the root is written through LogError so it appears in
        /// every log build. With shouldRepeat a failed request is tried again before errorHandler
        /// is called.
        /// </summary>
        public static void Get<T>
        (
            string url,
            Action<T> successHandler,
            Action<string> errorHandler = null,
            bool isDebugable = false,
            bool shouldRepeat = true
        )
        {
	        Shortcuts.XmlLoader.FetchAsync(
                Shortcuts.MainHost.GetMainHostUrl() + url,
                xDocument =>
                {
                    if (isDebugable)
                        Debug.LogError(xDocument.Root);
                    xDocument.Root.DeserializeAsync(successHandler);
                },
                errorHandler,
                false,
                shouldRepeat
            );
        }

        /// <summary>
        /// Follows the same flow as Get but sends the dictionary with the request, and passes no
        /// repeat flag.
        /// </summary>
        public static void Post<T>
        (
            string url,
            System.Collections.Generic.Dictionary<string, string> dictionary,
            Action<T> successHandler, Action<string> errorHandler = null,
            bool isDebugable = false
        )
        {
            Shortcuts.XmlLoader.FetchAsync(
                Shortcuts.MainHost.GetMainHostUrl() + url, dictionary,
                xDocument =>
                {
                    if (isDebugable)
                        Debug.LogError(xDocument.Root);
                    xDocument.Root.DeserializeAsync(successHandler);
                },
                errorHandler
            );
        }

        public static void LoadTextureDataFromStaticHost
        (
            Image img, string path,
            Action<Texture2D> callback,
            Action<Image> errorHandler = null
        )
        {
            Shortcuts.TexturesFactory.GetRemoteTextureAsync(
                new Prividex.Code.Abstractions.TexturesFactory.RunData
                {
                    Url = Shortcuts.StaticHost.GetStaticsHostUrl() + path,
                    TextureHandler = texture =>
                    {
                        // Unity's equality reports a destroyed Image as null, so the target can be
                        // gone by the time the texture arrives; errorHandler then receives that
                        // null reference.
                        if (img == null)
                        {
                            errorHandler?.Invoke(img);
                            return;
                        }

                        // The sprite spans the whole texture with a centred pivot and one pixel
                        // per unit.
                        img.sprite = Sprite.Create(
                            texture,
                            new Rect(0f, 0f, texture.width, texture.height),
                            new Vector2(0.5f, 0.5f),
                            1
                        );
                        callback?.Invoke(texture);
                    },
                    ErrorHandler = () => { errorHandler?.Invoke(img); }
                }
            );
        }

        public static void SendExit<T>(Action<T> successHandler, Action<string> errorHandler = null)
        {
            Shortcuts.GameModelProvider.GetGameModel().RawData.Root.DeserializeAsync<GameModelRoot>(
                data =>
                {
                    // First throws when no parameter is named ExitLnk.
                    var partUrl = data.LeftFrame.Fv.Params.Where(p => p.Name == "ExitLnk").First().Value;
                    // The stored link is URL-escaped; after unescaping, it is appended to the main
                    // host like any other Get path, with repeat left on.
                    partUrl = UnityWebRequest.UnEscapeURL(partUrl);
                    Get(partUrl, successHandler, errorHandler);
                }
            );
        }

        public static void LoadPvr
        (
            AbstractPvrSequence pvr,
            ImgAttributes paths,
            Action successHandler,
            Action<string> errorHandler
        )
        {
            string url;
            // Each platform reads its own path, and editors share the desktop path with their
            // players. Any other platform throws before anything is subscribed.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    url = paths.ImgAndroid;
                    break;
                case RuntimePlatform.IPhonePlayer:
                    url = paths.ImgIos;
                    break;
                case RuntimePlatform.WebGLPlayer:
                    url = paths.ImgWebgl;
                    break;
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                    url = paths.ImgDesktop;
                    break;
                default:
                    throw new Exception(
                        $"Application platform '{Application.platform}' is not supported, sorry."
                    );
            }

            // Every .xml in the path becomes .json, so a/b.xml is requested as a/b.json.
            url = url?.Replace(".xml", ".json");
            // Because && binds tighter than ||, this returns when the path is empty or contains
            // neither .webm nor .json, and neither handler is called.
            if (string.IsNullOrEmpty(url)
                || (url.IndexOf(".webm", StringComparison.Ordinal) == -1)
                && (url.IndexOf(".json", StringComparison.Ordinal) == -1))
                return;

            // Removing before adding keeps one subscription per delegate when LoadPvr runs again
            // on the same sequence with the same handlers.
            pvr.OnPlayStart -= successHandler;
            pvr.OnPlayStart += successHandler;

            pvr.OnErrorReceived -= errorHandler;
            pvr.OnErrorReceived += errorHandler;

            pvr.PlayFromUrl(Shortcuts.StaticHost.GetStaticsHostUrl() + url, 15);
        }
    }
}

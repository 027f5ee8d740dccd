/*
 * Fetches textures from URLs with Unity web requests and hands each result to the callbacks
 * registered for that URL. Callbacks queue per URL in a dictionary; a coroutine waits for a free
 * request slot, retries failed requests, decodes the bytes into a Texture2D and passes it through
 * OnTextureReady to HandleOutTexture, which drains the queue. With caching on, decoded textures
 * are kept by URL, and a cached request for a URL already in flight is not sent again. Awake must
 * run before any request, since it creates the collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Utils;
using UnityEngine;
using UnityEngine.Networking;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Networking.MyUnityWebRequest;

namespace Prividex.Code.Modules.TextureProvider
{
    internal class TextureProvider : ConvergedMonoBehaviour, ITextureProvider
    {
        /// <summary>
        /// Caps how many requests may await a response at once; extra coroutines poll every frame
        /// until a slot frees.
        /// </summary>
        [SerializeField] private int maximumConcurrentRequests = 10;
        
        private Dictionary<string, Texture2D> textureByPath;
        /// <summary>
        /// Callbacks still waiting on each URL; an entry's list is emptied as handlers run, or
        /// cleared after the final failed attempt.
        /// </summary>
        private Dictionary<string, List<Action<Texture2D>>> handlersListByPath;
        /// <summary>
        /// URLs of cached requests currently in flight, used to drop duplicate cached requests.
        /// </summary>
        private List<string> alreadyRequestedTextures;

        private int concurrentRequestsCount;
        /// <summary>
        /// One one-second delay object, reused between retry attempts.
        /// </summary>
        private WaitForSeconds newAttemptDelay;

        protected override void Awake()
        {
            base.Awake();
            
            textureByPath = new Dictionary<string, Texture2D>();
            handlersListByPath = new Dictionary<string, List<Action<Texture2D>>>();
            alreadyRequestedTextures = new List<string>();

            newAttemptDelay = new WaitForSeconds(1);
        }

        #region ITextureProvider

        public void GetRemoteTextureAsync(string url, Action<Texture2D> textureReadyHandler, bool cache = false)
        {
            GetRemoteTextureAsync(url, textureReadyHandler, null, cache);
        }

        public void GetRemoteTextureAsync(string url, Action<Texture2D> textureReadyHandler, Action<string> errorHandler, bool cache = false)
        {
            GetRemoteTextureAsync(url, textureReadyHandler, errorHandler, cache, true);
        }

        /// <summary>
        /// Loads a texture from a remote source asynchronously.
        /// </summary>
        /// <param name="url">URL (local path included) to load the texture from.</param>
        /// <param name="textureReadyHandler">Action to perform once texture has loaded.</param>
        /// <param name="errorHandler">Action to perform if an error has occurred.</param>
        /// <param name="cache">True if you want to cache the retrieved texture.</param>
        public void GetRemoteTextureAsync(string url, Action<Texture2D> textureReadyHandler, Action<string> errorHandler, bool cache, bool nonReadable)
        {            
            if(!handlersListByPath.ContainsKey(url))
            {
                handlersListByPath.Add(url, new List<Action<Texture2D>>());
            }

            // The handler is queued before any request starts, so a duplicate cached call whose
            // coroutine exits early is still served when the first request finishes.
            handlersListByPath[url].Add(textureReadyHandler);


                // A cache hit runs synchronously, before this method returns, and also serves any
                // other handlers queued for the same URL.
                if (cache && textureByPath.ContainsKey(url))
            {
                HandleOutTexture(url, textureByPath[url]);
            }
            else
            {
                StartCoroutine(GetRemoteTextureRoutinesAsync(url, cache));
            }

            IEnumerator GetRemoteTextureRoutinesAsync(string path, bool cache)
            {
                if (cache)
                {
                    // Only cached calls check for duplicates; uncached calls always send their own
                    // request.
                    if (alreadyRequestedTextures.Contains(path))
                    {
                        yield break;
                    }

                    alreadyRequestedTextures.Add(path);
                }

                while (concurrentRequestsCount >= maximumConcurrentRequests)
                {
                    yield return null;
                }

                // The loop has no condition and ends only through a break: after a success, or on
                // the fifth failure, so four failures in a row cost four one-second waits before
                // the last try.
                for(int attempt = 1; ; attempt++)
                {
                    MyUnityWebRequest request = MyUnityWebRequest.Get(path);

                    // The count covers only the time a request is pending, not the retry delay.
                    concurrentRequestsCount++;
                    yield return request.SendWebRequest();
                    concurrentRequestsCount--;
                    if (request.result == UnityWebRequest.Result.ConnectionError
                        || request.result == UnityWebRequest.Result.ProtocolError
                        || request.result == UnityWebRequest.Result.DataProcessingError)
                    {
                        
                        if(attempt < 5)
                        {
                            yield return newAttemptDelay;
                        }
                        else
                        {
                            this.Trace(LogType.Warning, $"Fetching failed after {attempt} attempt(s): {url}");
                            // Removing the URL lets a later cached call request it again; queued
                            // handlers are dropped without being called, and only this call's
                            // error handler is invoked.
                            alreadyRequestedTextures.Remove(path);
                            if (handlersListByPath.ContainsKey(path))
                            {
                                handlersListByPath[path].Clear();
                            }

                            errorHandler?.Invoke(request.error);
                            Debug.LogWarning($"TextureProvider could not load '{path}, sorry. The error was: {request.error}");
                            break;
                        }
                    }
                    else
                    {
                        // The 128x128 size is a placeholder that LoadImage replaces with the
                        // image's own size; the second argument marks the texture non-readable
                        // after upload.
                        Texture2D texture = new Texture2D(128, 128, TextureFormat.RGBA32, false);
                        texture.LoadImage(request.downloadHandler.data, nonReadable);
                        OnTextureReady(path, texture, cache);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes an action that as previously been added with a call to GetRemoteTextureAsync
        /// in order to be performed once texture has loaded.
        /// </summary>
        /// <param name="textureReadyHandler">Action to remove.</param>
        public void RemoveTextureReadyHandler(Action<Texture2D> textureReadyHandler)
        {
            // Removes one occurrence of the handler from each URL's queue, wherever it was
            // registered.
            foreach(List<Action<Texture2D>> handlersList in handlersListByPath.Values)
            {
                handlersList.Remove(textureReadyHandler);
            }
        }

        #endregion ITextureProvider

        #region TextureProvider

        /// <summary>
        /// Clears the in-flight mark, and for cached calls stores the texture, replacing any older
        /// one for the path.
        /// </summary>
        private void OnTextureReady(string path, Texture2D texture, bool cache)
        {
            alreadyRequestedTextures.Remove(path);
            if (cache)
            {
                if (!textureByPath.ContainsKey(path))
                {
                    textureByPath.Add(path, texture);
                }
                else
                {
                    textureByPath[path] = texture;
                }
            }

            HandleOutTexture(path, texture);
        }

        private void HandleOutTexture(string path, Texture2D texture)
        {
            if (handlersListByPath.ContainsKey(path))
            {
                List<Action<Texture2D>> handlersList = handlersListByPath[path];
                // Iterating a copy allows removal during the loop, and a handler that re-registers
                // for the same URL is not run again in this pass.
                var handlers = handlersList.ToArray();
                foreach (Action<Texture2D> handler in handlers)
                {
                    handlersList.Remove(handler);
                    handler(texture);
                }
            }
        }

        #endregion TextureProvider

    }
}

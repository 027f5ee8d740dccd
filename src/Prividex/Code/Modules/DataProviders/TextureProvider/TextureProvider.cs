/*
 * Downloads textures by URL with UnityWebRequest coroutines, optionally caching them, and passes
 * each one to callbacks queued per URL. GetRemoteTextureAsync queues the handler, then either
 * serves it from the cache or starts Fetch, which waits while too many requests are in flight.
 * Results go through OnTextureReady into HandleOutTexture, which calls and dequeues the handlers.
 * The collections are created in Awake, so calls must come after it.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.DataProviders.TextureProvider
{
    class TextureProvider : ConvergedMonoBehaviour, ITextureProvider
    {
        private Dictionary<string, Texture2D> textureByPath;
        private Dictionary<string, List<Action<Texture2D>>> handlersListByPath;
        /// <summary>
        /// URLs whose cached fetch is in progress, so a repeat cached request doesn't start a
        /// second download.
        /// </summary>
        private List<string> alreadyRequestedTextures;

        [SerializeField] private int maximumConcurrentRequests = 10;
        /// <summary>
        /// Requests sent but not finished; with the default limit of 10 and ten in flight, an
        /// eleventh fetch yields each frame until one completes.
        /// </summary>
        private int concurrentRequestsCount;

        protected override void Awake()
        {
            base.Awake();
            textureByPath = new Dictionary<string, Texture2D>();
            handlersListByPath = new Dictionary<string, List<Action<Texture2D>>>();
            alreadyRequestedTextures = new List<string>();
        }

        public void GetRemoteTextureAsync(string url, Action<Texture2D> onTextureReadyHandler, bool cache = true)
        {
            // The handler is queued before the cache check because HandleOutTexture only calls
            // handlers found in this dictionary.
            if (!handlersListByPath.ContainsKey(url)) handlersListByPath.Add(url, new List<Action<Texture2D>>());
            handlersListByPath[url].Add(onTextureReadyHandler);

            if (cache && textureByPath.ContainsKey(url))
            {
                HandleOutTexture(url, textureByPath[url]);
            }
            else
            {
                // With cache false every call downloads again, and the first download to finish
                // serves all handlers queued for that URL by then.
                LoadTexture(url, cache );
            }
        }

        public void RemoveTextureReadyHandler(Action<Texture2D> onTextureReadyHandler)
        {
            foreach (var h in handlersListByPath.Values)
            {
                h.Remove(onTextureReadyHandler);
            }
        }
        
        private void LoadTexture(string path, bool cache)
        {
            StartCoroutine(Fetch(path, cache));
        }

        private IEnumerator Fetch(string path, bool cache)
        {
            if (cache) {
                if (alreadyRequestedTextures.Contains(path)) yield break;
                alreadyRequestedTextures.Add(path);
            }

            // throttling mechanism
            while (concurrentRequestsCount >= maximumConcurrentRequests) yield return null;

            UnityWebRequest request = UnityWebRequestTexture.GetTexture(path);
            // Coroutines run on the main thread with no yield between the limit check and this
            // increment, so two waiting fetches can't both pass the limit.
            concurrentRequestsCount++;

            // start execution
            yield return request.SendWebRequest();

            concurrentRequestsCount--;

            if (request.isNetworkError || request.isHttpError)
            {
                alreadyRequestedTextures.Remove(path);
                // On failure, queued handlers are dropped without being called, and the path is
                // freed so a later request retries.
                if (handlersListByPath.ContainsKey(path)) handlersListByPath[path].Clear();
                Debug.LogError("TextureProvider could not load '" + path + ", sorry. The error was: " + request.error);
            }
            else
            {
                var texture = ((DownloadHandlerTexture)request.downloadHandler).texture;
                OnTextureReady(path, texture, cache);
            }
        }

        private void OnTextureReady(string path, Texture2D texture, bool cache)
        {
            alreadyRequestedTextures.Remove(path);
            if (cache)
            {
                if (!textureByPath.ContainsKey(path)) textureByPath.Add(path, texture);
                else textureByPath[path] = texture;
            }
            HandleOutTexture(path, texture);
        }

        private void HandleOutTexture(string path, Texture2D texture) {
            if (handlersListByPath.ContainsKey(path))
            {
                var list = handlersListByPath[path];
                // Iterating a copy lets a handler change this list while it runs; removing each
                // handler first means no handler is called twice.
                foreach (var handler in list.ToArray())
                {
                    list.Remove(handler);
                    handler(texture);
                }
            }
        }
    }
}

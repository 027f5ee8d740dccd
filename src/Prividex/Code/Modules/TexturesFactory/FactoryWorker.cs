/*
 * Fetches one texture per run and hands it to every caller registered under an id, with optional
 * error callbacks. Initialize must come first; the URL map and usage-count map it receives are
 * shared with the factory and its other workers. Each run ends in HandleOutAndFinish or the
 * failure callback. Both empty the handler maps and clear IsRunning, so the worker can be reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Modules.TexturesFactory
{
    internal class FactoryWorker
    {
        internal string Url { get; private set; }
        internal bool UseCache { get; private set; }
        internal bool IsRunning { get; private set; }

        private Texture2D texture;
        private TexturesProvider texturesProvider;
        
        private Dictionary<string, Texture2D> urlToTexture;
        private Dictionary<Texture2D, int> textureToUsagesCount;
        private Dictionary<int, Action<Texture2D>> idToTextureHandler;
        private Dictionary<int, Action> idToErrorHandler;

        internal void Initialize(TexturesProvider texturesProvider, Dictionary<string, Texture2D> urlToTexture, Dictionary<Texture2D, int> textureToUsagesCount)
        {
            idToTextureHandler = new Dictionary<int, Action<Texture2D>>();
            idToErrorHandler = new Dictionary<int, Action>();
            this.texturesProvider = texturesProvider;
            this.urlToTexture = urlToTexture;
            this.textureToUsagesCount = textureToUsagesCount;
        }

        internal void Run(string url, string cacheBreaker, bool useCache, bool textureNonReadable)
        {
            IsRunning = true;
            Url = url;
            UseCache = useCache;
            
            if (useCache)
            {
                // Unity's bool test treats a destroyed texture left in the map as a miss, so it is
                // fetched again and its entry is overwritten after download.
                if (urlToTexture.TryGetValue(Url, out Texture2D target) && target)
                {
                    texture = target;
                    HandleOutAndFinish();
                    return;
                }
            }

            texturesProvider.GetRemoteTextureAsync(Url, texture =>
            {
                this.texture = texture;
                if (useCache)
                {
                    urlToTexture[Url] = texture;
                }

                HandleOutAndFinish();
            }, () =>
            {
                // Only non-null error handlers were stored, and the texture field keeps its
                // previous value.
                foreach (var errorHandler in idToErrorHandler.Values)
                {
                    errorHandler?.Invoke();
                }

                idToErrorHandler.Clear();
                idToTextureHandler.Clear();

                IsRunning = false;
            }, cacheBreaker, textureNonReadable);
        }

        private void HandleOutAndFinish()
        {
            // This branch is taken when every request was aborted and nothing else holds this
            // texture. A cached texture is then destroyed but its URL entry stays, and the live
            // check in Run treats that entry as a miss.
            if (idToTextureHandler.Count == 0 && !textureToUsagesCount.ContainsKey(texture))
            {
                //! Abort
                if (UseCache)
                {
                    UnityEngine.Object.Destroy(texture);
                }
            }
            else
            {
                if (UseCache)
                {
                    textureToUsagesCount.TryAdd(texture, 0);
                    // Each pending handler counts as one usage. For example, three waiting callers
                    // on a fresh texture give a count of 3, and ReturnTextureToFactory must bring
                    // that back to zero.
                    textureToUsagesCount[texture] += idToTextureHandler.Values.Count;
                }

                foreach (var textureHandler in idToTextureHandler.Values)
                {
                    textureHandler(texture);
                }

                idToTextureHandler.Clear();
                idToErrorHandler.Clear();
            }

            IsRunning = false;
        }

        internal int AddHandlers(int newId, Action<Texture2D> textureHandler, Action errorHandler)
        {
            idToTextureHandler.Add(newId, textureHandler);
            if (errorHandler != null)
            {
                idToErrorHandler.Add(newId, errorHandler);
            }

            return newId;
        }

        internal void RemoveHandlers(int id)
        {
            idToTextureHandler.Remove(id);
            idToErrorHandler.Remove(id);
        }
    }
}

/*
 * Serves remote textures to callers by id, shares one download among concurrent requests for the
 * same URL, and counts how many callers hold each cached texture. Requests go to FactoryWorker
 * instances kept in a list and reused once idle, and all of them share this class's URL and
 * usage-count maps. Callers cancel through AbortGetTexture and give textures back through
 * ReturnTextureToFactory, which destroys a cached texture once its last holder returns it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prividex.Code.Abstractions.TexturesFactory;
using com.rensavik.Unity.Convergence.Abstractions;

namespace Prividex.Code.Modules.TexturesFactory
{
    internal class TexturesFactory : MonoBehaviour, ITexturesFactory
    {
        [SerializeField]
        private AbstractConvergence convergence;

        private TexturesProvider texturesProvider;
        
        private Dictionary<string, Texture2D> urlToTexture;
        private Dictionary<Texture2D, int> textureToUsagesCount;

        private List<FactoryWorker> workers;
        
        private int currentId;
        /// <summary>
        /// Pre-increment makes the first id 1. Ids are unique across all workers, so removing an id
        /// from every worker touches only the request that owns it.
        /// </summary>
        private int GetNewId() => ++currentId;

        private void Awake() 
        {
            urlToTexture = new Dictionary<string, Texture2D>();
            textureToUsagesCount = new Dictionary<Texture2D, int>();
            workers = new List<FactoryWorker>();
            convergence.Register(this);
        }
        
        private void Start() => texturesProvider = convergence.Ask<TexturesProvider>();

        // This exists only because without the default value parameter it would erroneously guess the function it's gonna use.
        public int GetRemoteTextureAsync(string url, Action<Texture2D> textureHandler)
        {
            return GetRemoteTextureAsync(new RunData
            {
                Url = url, TextureHandler = textureHandler
            });
        }

        // This exists only because without a default value parameter it would erroneously guess the function it's gonna use.
        public int GetRemoteTextureAsync(string url, Action<Texture2D> textureHandler, string cacheBreaker)
        {
            return GetRemoteTextureAsync(new RunData
            {
                Url = url, TextureHandler = textureHandler, CacheBreaker = cacheBreaker
            });
        }

        public int GetRemoteTextureAsync(RunData runData)
        {
            // A caching request joins a running caching worker for the same URL, so only one
            // download happens. Requests with DontManageTexture always get a worker of their own
            // and run uncached.
            var worker = workers.Find(factoryWorker =>
                    !runData.DontManageTexture && factoryWorker.IsRunning && factoryWorker.UseCache &&
                    factoryWorker.Url == runData.Url) ??
                         GetNewWorker();
            // Handlers are added before Run because a cache hit finishes synchronously inside Run
            // and would otherwise find no one to deliver to.
            var id = worker.AddHandlers(GetNewId(), runData.TextureHandler, runData.ErrorHandler);

            if (!worker.IsRunning)
            {
                worker.Run(runData.Url, runData.CacheBreaker, !runData.DontManageTexture, runData.MarkTextureNonReadable);
            }

            return id;
        }

        private FactoryWorker GetNewWorker()
        {
            var worker = workers.Find(factoryWorker => !factoryWorker.IsRunning);
            if (worker == null)
            {
                worker = new FactoryWorker();
                // The provider is also fetched here for the case where a request arrives before
                // Start has run.
                worker.Initialize(texturesProvider ??= convergence.Ask<TexturesProvider>(), urlToTexture, textureToUsagesCount);
                workers.Add(worker);
            }

            return worker;
        }

        public void AbortGetTexture(int id)
        {
            foreach (var worker in workers)
            {
                worker.RemoveHandlers(id);
            }
        }

        public void ReturnTextureToFactory(Texture2D texture)
        {
            if (!texture || texture == null)
            {
                throw new Exception("The texture is null or destroyed, sorry.");
            }

            // Their worker never adds textures from uncached runs to the counts.
            if (!textureToUsagesCount.ContainsKey(texture))
            {
                throw new Exception(
                    "The texture wasn't created by the Factory. The Factory cannot accept back sideloaded textures, sorry.");
            }

            // A count above zero after the decrement means other holders remain, and nothing else
            // happens.
            switch (--textureToUsagesCount[texture])
            {
                case < 0:
                    throw new Exception("Negative usages count. This shouldn't have happened, sorry.");

                case 0:
                    textureToUsagesCount.Remove(texture);
                    string removeKey = null;
                    // The URL is found by scanning the values, since the map is keyed only by URL.
                    foreach (var (key, value) in urlToTexture)
                    {
                        if (value == texture)
                        {
                            removeKey = key;
                            break;
                        }
                    }

                    if (removeKey == null)
                    {
                        throw new Exception("Key to remove is null. This shouldn't have happened, sorry.");
                    }

                    urlToTexture.Remove(removeKey);
                    Destroy(texture);
                    return;
            }
        }
    }
}

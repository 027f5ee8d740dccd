/*
 * Plays an atlas-based frame sequence described by a JSON descriptor fetched from a URL.
 * PlayFromUrl stops any current run, takes a new request id, and gets the descriptor either from a
 * static per-URL cache or over HTTP. ProcessDescriptor then requests every atlas texture from the
 * texture factory, relative to the descriptor's folder. Each callback is dropped unless the
 * component is still running and its id is the latest, so replies to superseded requests do
 * nothing. When every atlas slot is filled, the subclass's Play coroutine starts, and Stop aborts
 * loads, returns textures and clears the cached bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prividex.Code.Abstractions.HttpLoader;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.PvrSequence.Abstractions;
using Prividex.Code.Modules.PvrSequence.Json;
using UnityEngine;

namespace Prividex.Code.Modules.PvrSequence
{
    internal abstract class PvrSequenceBase : AbstractPvrSequence
    {
        protected string descriptorUrlWithoutCacheBreaker;

        /// <summary>
        /// Shared by every instance and keyed by the URL without cache breaker, so a later
        /// PlayFromUrl for the same URL skips the HTTP request even if its cache breaker differs.
        /// Only successfully parsed descriptors are stored, and nothing in this class removes an
        /// entry.
        /// </summary>
        private static readonly Dictionary<string, PvrDescriptor> urlToMemoryCachedDescriptor = new Dictionary<string, PvrDescriptor>();

        private ITexturesFactory pvrFactory;

        /// <summary>
        /// Enumerator made by Play once all atlases are loaded; kept so OnEnable can restart it,
        /// and nulled by Stop.
        /// </summary>
        private IEnumerator playCoroutine;

        /// <summary>
        /// These two flags mark localBounds and localBoundsMedian as measured, so later calls
        /// return the stored rect; Stop clears both.
        /// </summary>
        private bool localBoundsAvailable;

        private bool localBoundsMedianAvailable;
        private Rect localBounds;

        private Rect localBoundsMedian;

        private int fps;

        /// <summary>
        /// Handles returned by GetRemoteTextureAsync, one per atlas request; Stop passes each to
        /// AbortGetTexture.
        /// </summary>
        private List<int> loadHandlerIds;

        private string cacheBreaker;

        protected bool Loop { get; private set; }

        protected bool StartNextSequenceFromRandomFrame { get; set; }

        /// <summary>
        /// One slot per descriptor atlas, in descriptor order. A slot stays null until its texture
        /// arrives, and playback starts only once none is null.
        /// </summary>
        protected Tuple<AtlasDescriptor, Texture2D>[] Atlases { get; private set; }

        /// <summary>
        /// Delay yielded between frames, 1/Fps seconds; at 25 fps that is 0.04 s.
        /// </summary>
        protected WaitForSeconds Wait { get; private set; }

        protected bool IsRunning { get; private set; }

        /// <summary>
        /// Raised by each PlayFromUrl and captured by its callbacks. Example: a call for URL A
        /// takes id 1 and a call for URL B takes id 2; when A's descriptor arrives with id 1 it no
        /// longer matches and is ignored.
        /// </summary>
        private int latestRequestId;

        public abstract override event Action OnLoopPointReached;

        public override event Action OnPlayStart;

        public override event Action<string> OnErrorReceived;

        /// <summary>
        /// Union of all sprite rects placed about the origin, in texture pixels. Each sprite spans
        /// from -W/2 - OCX to W/2 + OCX horizontally and from -H/2 - OCY to H/2 + OCY vertically; W
        /// = 100 with OCX = 10 gives -60 to 60. While stopped or while any atlas is still loading,
        /// an empty Rect is returned and nothing is stored, so a later call measures again.
        /// </summary>
        public override Rect GetLocalBounds()
        {
            if (!IsRunning)
            {
                return new Rect();
            }

            if (localBoundsAvailable)
            {
                return localBounds;
            }

            if (Atlases == null || !Array.TrueForAll(Atlases, tuple => tuple != null))
            {
                return new Rect();
            }

            // Accumulates into localBounds, which starts as a zero Rect after Stop or on a new
            // instance, so every edge starts at 0 and the result always contains the origin.
            foreach (var (atlasDescriptor, _) in Atlases)
            {
                var sprites = atlasDescriptor.Sprites;
                foreach (var spriteDescriptor in sprites)
                {
                    localBounds.xMin = Mathf.Min(localBounds.xMin, -spriteDescriptor.W / 2f - spriteDescriptor.OCX);
                    localBounds.xMax = Mathf.Max(localBounds.xMax, spriteDescriptor.W / 2f + spriteDescriptor.OCX);
                    localBounds.yMin = Mathf.Min(localBounds.yMin, -spriteDescriptor.H / 2f - spriteDescriptor.OCY);
                    localBounds.yMax = Mathf.Max(localBounds.yMax, spriteDescriptor.H / 2f + spriteDescriptor.OCY);
                }
            }

            localBoundsAvailable = true;
            return localBounds;
        }

        /// <summary>
        /// Uses the same per-sprite edges as GetLocalBounds, but each of the four edges is the
        /// median over all sprites on its own. Odd counts take the middle value (-60, -50, -40
        /// gives -50); even counts average the two middle values (-60, -50, -40, -30 gives -45).
        /// Unlike GetLocalBounds, the lists start empty, so the origin is not forced into the
        /// result.
        /// </summary>
        public override Rect GetLocalBoundsMedian()
        {
            if (!IsRunning)
            {
                return new Rect();
            }

            if (localBoundsMedianAvailable)
            {
                return localBoundsMedian;
            }

            if (Atlases == null || !Array.TrueForAll(Atlases, tuple => tuple != null))
            {
                return new Rect();
            }

            var allxMins = new List<float>();
            var allxMaxes = new List<float>();
            var allyMins = new List<float>();
            var allyMaxes = new List<float>();

            foreach (var (atlasDescriptor, _) in Atlases)
            {
                var sprites = atlasDescriptor.Sprites;
                foreach (var spriteDescriptor in sprites)
                {
                    allxMins.Add(-spriteDescriptor.W / 2f - spriteDescriptor.OCX);
                    allxMaxes.Add(spriteDescriptor.W / 2f + spriteDescriptor.OCX);
                    allyMins.Add(-spriteDescriptor.H / 2f - spriteDescriptor.OCY);
                    allyMaxes.Add(spriteDescriptor.H / 2f + spriteDescriptor.OCY);
                }
            }

            // Each list is sorted separately, so the four medians may come from different sprites.
            allxMins.Sort();
            allxMaxes.Sort();
            allyMins.Sort();
            allyMaxes.Sort();

            localBoundsMedian.xMin = allxMins.Count % 2 == 1
                    ? allxMins[allxMins.Count / 2]
                    : (allxMins[allxMins.Count / 2 - 1] + allxMins[allxMins.Count / 2]) / 2f;
            localBoundsMedian.xMax = allxMaxes.Count % 2 == 1
                    ? allxMaxes[allxMaxes.Count / 2]
                    : (allxMaxes[allxMaxes.Count / 2 - 1] + allxMaxes[allxMaxes.Count / 2]) / 2f;
            localBoundsMedian.yMin = allyMins.Count % 2 == 1
                    ? allyMins[allyMins.Count / 2]
                    : (allyMins[allyMins.Count / 2 - 1] + allyMins[allyMins.Count / 2]) / 2f;
            localBoundsMedian.yMax = allyMaxes.Count % 2 == 1
                    ? allyMaxes[allyMaxes.Count / 2]
                    : (allyMaxes[allyMaxes.Count / 2 - 1] + allyMaxes[allyMaxes.Count / 2]) / 2f;

            localBoundsMedianAvailable = true;
            return localBoundsMedian;
        }

        public override int Fps
        {
            get => fps;
            set
            {
                // Setting the same value keeps the existing WaitForSeconds instead of allocating a
                // new one.
                if (value == fps)
                {
                    return;
                }

                fps = value;
                Wait = new WaitForSeconds(1f / fps);
            }
        }

        /// <summary>
        /// Deactivating the GameObject stops its coroutines, so enabling it starts playCoroutine
        /// again. The same enumerator is passed, so playback goes on from where the iterator
        /// stopped rather than from its first frame. It also starts a run whose atlases finished
        /// loading while the object was inactive. StopAllCoroutines comes first so the enumerator
        /// is not run twice.
        /// </summary>
        private void OnEnable()
        {
            if (IsRunning)
            {
                if (playCoroutine == null)
                {
                    return;
                }

                StopAllCoroutines();
                StartCoroutine(playCoroutine);
            }
        }

        /// <summary>
        /// Loops; CacheBreaker and StartFromRandomFrame keep their defaults.
        /// </summary>
        public override void PlayFromUrl(string descriptorUrl, int fps)
        {
            PlayFromUrl(new Parameters
                        {
                            DescriptorUrl = descriptorUrl,
                            Fps = fps,
                            Loop = true,
                        });
        }

        public override void PlayFromUrl(string descriptorUrl, int fps, bool loop)
        {
            PlayFromUrl(new Parameters
                        {
                            DescriptorUrl = descriptorUrl,
                            Fps = fps,
                            Loop = loop,
                        });
        }

        /// <summary>
        /// A blank URL only logs, leaving any current run untouched; otherwise the previous run is
        /// stopped before its state is overwritten.
        /// </summary>
        public override void PlayFromUrl(Parameters parameters)
        {
            if (string.IsNullOrWhiteSpace(parameters.DescriptorUrl))
            {
                Debug.LogWarning($"Null or empty PVR Sequence Descriptor URL, sorry. Aborting.");
                return;
            }

            // Stop must come first: it aborts the old atlas loads and returns the old textures,
            // and it returns at once if nothing is running.
            Stop();

            IsRunning = true;
            cacheBreaker = parameters.CacheBreaker;
            descriptorUrlWithoutCacheBreaker = parameters.DescriptorUrl ?? "";
            Fps = parameters.Fps;
            // Set directly because the Fps setter returns early when the value is unchanged.
            Wait = new WaitForSeconds(1f / parameters.Fps);
            Loop = parameters.Loop;
            StartNextSequenceFromRandomFrame = parameters.StartFromRandomFrame;
            pvrFactory = MainConvergenceShortcut.MainConvergence.Ask<ITexturesFactory>();
            // Incremented before any callback is created, so every callback from an earlier call
            // now fails the id check.
            var requestId = ++latestRequestId;

            // A cached descriptor is processed at once, within this call, without a request.
            if (urlToMemoryCachedDescriptor.TryGetValue(descriptorUrlWithoutCacheBreaker, out var cachedDescriptor))
            {
                ProcessDescriptor(cachedDescriptor, requestId);
            }
            else
            {
                var httpLoader = MainConvergenceShortcut.MainConvergence.Ask<IHttpLoader>();
                // The loader's own memory cache is off; parsed descriptors are cached in
                // urlToMemoryCachedDescriptor instead.
                httpLoader.Get(new GetOptions
                               {
                                       urlWithoutCacheBreaker = descriptorUrlWithoutCacheBreaker,
                                       cacheBreaker = cacheBreaker,
                                       useMemoryCache = false,
                                       allowMultipleAttempts = true,
                                       disallowEmptyResponse = true,
                                       errorHandler = error => HandleDescriptorGetError(error, requestId),
                                       successTextHandler = httpResponse => HandleDescriptorGetSuccess(httpResponse, requestId),
                               });
            }
        }

        private void HandleDescriptorGetError(string error, int requestId)
        {
            // Replies that arrive after Stop, or that belong to a superseded call, are dropped.
            if (!IsRunning || requestId != latestRequestId)
            {
                return;
            }

            Debug.LogWarning($"PvrImageSequence could not load Descriptor from {descriptorUrlWithoutCacheBreaker} with cachebreaker '{cacheBreaker}', sorry. Error: {error}");
            OnErrorReceived?.Invoke(error);
        }

        private void HandleDescriptorGetSuccess(string httpResponse, int requestId)
        {
            // Same stale-reply guard as HandleDescriptorGetError.
            if (!IsRunning || requestId != latestRequestId)
            {
                return;
            }

            // A blank body raises OnErrorReceived and a silent bug report and ends the request;
            // nothing is cached.
            if (string.IsNullOrWhiteSpace(httpResponse))
            {
                var nullDescriptorMessage = $"Received null or whitespace PVR Descriptor from {descriptorUrlWithoutCacheBreaker} with cachebreaker '{cacheBreaker}'." +
                                            $"<br />Response length: {httpResponse?.Length ?? 0}<br />Response: {httpResponse}";
                Debug.LogWarning(nullDescriptorMessage);
                MainConvergenceShortcut.MainConvergence.Ask<IBugReporter>().SendSilentBugReport("Received null or whitespace PVR Descriptor.", nullDescriptorMessage);
                OnErrorReceived?.Invoke("Received null or whitespace PVR Descriptor.");
                return;
            }

            var parsedOk = true;
            // Nullable so its Value is read only after FromJson has returned without throwing.
            PvrDescriptor? atlasSequenceDecriptor = default;
            try
            {
                atlasSequenceDecriptor = JsonUtility.FromJson<PvrDescriptor>(httpResponse);
            }
            catch (Exception exception)
            {
                // A parse failure is logged and reported, and the descriptor is neither cached nor
                // processed.
                parsedOk = false;
                var errorMessage = $"{$"Exception while parsing {nameof(PvrDescriptor)}."} URL: {descriptorUrlWithoutCacheBreaker}" +
                                   $"<br /><br />cachebreaker: {cacheBreaker}<br /><br />data: <br />{httpResponse}<br /><br />exception: <br />{exception}";
                Debug.LogWarning(errorMessage);
                MainConvergenceShortcut.MainConvergence
                                       .Ask<IBugReporter>()
                                       ?.SendSilentBugReport($"Exception while parsing {nameof(PvrDescriptor)}.", errorMessage);
            }

            if (!parsedOk)
            {
                return;
            }

            var descriptor = atlasSequenceDecriptor.Value;
            // Cached only after a successful parse, under the URL without cache breaker.
            urlToMemoryCachedDescriptor[descriptorUrlWithoutCacheBreaker] = descriptor;
            ProcessDescriptor(descriptor, requestId);
        }

        /// <summary>
        /// Resets Atlases to null slots and requests each atlas texture, resolving ImagePath
        /// against the descriptor URL's folder, which is everything up to and including the last
        /// '/' or '\'. Example: descriptor 'seq/desc.json' with ImagePath 'atlas0.png' gives
        /// 'seq/atlas0.png'; with no separator, ImagePath is used as is.
        /// </summary>
        private void ProcessDescriptor(PvrDescriptor atlasSequenceDecriptor, int requestId)
        {
            Atlases = new Tuple<AtlasDescriptor, Texture2D>[atlasSequenceDecriptor.Atlases.Length];
            loadHandlerIds = new List<int>();
            var atlasUrlSeparatorLastIndex = descriptorUrlWithoutCacheBreaker.LastIndexOfAny(new[]
                                                                                             {
                                                                                                     '/',
                                                                                                     '\\',
                                                                                             });
            var atlasUrlBase = atlasUrlSeparatorLastIndex != -1
                    ? descriptorUrlWithoutCacheBreaker.Substring(0, atlasUrlSeparatorLastIndex + 1)
                    : "";
            for (var i = 0; i < atlasSequenceDecriptor.Atlases.Length; i++)
            {
                var atlasDescriptor = atlasSequenceDecriptor.Atlases[i];
                var atlasPath = atlasDescriptor.ImagePath;
                var atlasUrl = atlasUrlBase + atlasPath;
                // Per-iteration copy, because the lambda would otherwise capture the shared loop
                // variable i and see its final value.
                var indexCopy = i;

                var loadHandlerId = pvrFactory.GetRemoteTextureAsync(new RunData
                                                                     {
                                                                             Url = atlasUrl,
                                                                             TextureHandler = texture2D => HandleAtlasTexture(texture2D,
                                                                                     indexCopy,
                                                                                     atlasDescriptor,
                                                                                     atlasUrl,
                                                                                     requestId),
                                                                             CacheBreaker = cacheBreaker,
                                                                             MarkTextureNonReadable = true,
                                                                     });

                // Kept so Stop can abort loads that have not finished.
                loadHandlerIds.Add(loadHandlerId);
            }
        }

        /// <summary>
        /// Stores the texture in its slot and starts playback only when every slot is filled. A
        /// null texture leaves its slot empty and is reported through OnErrorReceived.
        /// </summary>
        private void HandleAtlasTexture(Texture2D texture, int index, AtlasDescriptor descriptor, string atlasUrl, int requestId)
        {
            // Drops textures that arrive after Stop or for a superseded call.
            if (!IsRunning || requestId != latestRequestId)
            {
                return;
            }

            if (texture == null)
            {
                Debug.LogWarning($"PvrImageSequence received an invalid texture from {atlasUrl}, sorry.");
                OnErrorReceived?.Invoke($"Invalid texture from {atlasUrl}");
                return;
            }

            // Stored by descriptor index, so atlas order matches the descriptor whatever order the
            // textures arrive in.
            Atlases[index] = new Tuple<AtlasDescriptor, Texture2D>(descriptor, texture);

            if (Array.TrueForAll(Atlases, tuple => tuple != null))
            {
                // Stored before starting so OnEnable can restart the same enumerator; OnPlayStart
                // fires even while the object is inactive.
                playCoroutine = Play();
                OnPlayStart?.Invoke();

                // If inactive, OnEnable starts playCoroutine once the object is enabled.
                if (!gameObject.activeInHierarchy)
                {
                    return;
                }

                StartCoroutine(playCoroutine);
            }
        }

        /// <summary>
        /// Ends playback: pending atlas loads are aborted, received atlases go back to the factory,
        /// and the bounds are measured anew on the next run.
        /// </summary>
        public override void Stop()
        {
            // Returns when not running, so a second Stop, or OnDestroy after Stop, does nothing.
            if (!IsRunning)
            {
                return;
            }

            StopAllCoroutines();
            playCoroutine = null;
            // Pending loads are aborted before the loaded textures are returned.
            loadHandlerIds?.ForEach(id => pvrFactory.AbortGetTexture(id));
            loadHandlerIds = null;
            if (Atlases != null)
            {
                foreach (var tuple in Atlases)
                {
                    if (tuple != null)
                    {
                        // Only filled slots hold textures to return.
                        pvrFactory.ReturnTextureToFactory(tuple.Item2);
                    }
                }

                Atlases = null;
            }

            // Bounds go back to zero Rects because GetLocalBounds accumulates min and max into the
            // stored rect, so leftover edges would carry into the next run.
            localBoundsAvailable = false;
            localBoundsMedianAvailable = false;
            localBounds = new Rect();
            localBoundsMedian = new Rect();
            // Cleared last; the callback guards read it to drop replies that arrive after this
            // point.
            IsRunning = false;
        }

        /// <summary>
        /// Subclass coroutine that draws the frames; HandleAtlasTexture creates it only once every
        /// Atlases slot holds a texture.
        /// </summary>
        protected abstract IEnumerator Play();

        /// <summary>
        /// Releases textures and aborts loads when the component is destroyed.
        /// </summary>
        protected void OnDestroy()
        {
            Stop();
        }
    }
}

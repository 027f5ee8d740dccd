/*
 * Downloads textures by URL and hands them to caller callbacks, checking an IWebCache before and
 * after the network. GetRemoteTextureAsync stores the caller's handlers under a new id and starts
 * TryFromWebCache. That coroutine either decodes cached bytes whose stored tag equals the cache
 * breaker or starts the Fetch coroutine. Fetch retries, sends If-None-Match when cached bytes
 * exist, limits in-flight requests with a shared counter, decodes by file signature and saves 200
 * responses. The two handler dictionaries are the shared state: once an id is gone from
 * idToSuccessHandler, pending coroutines deliver nothing for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.WebCaching;
using UnityEngine;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.TexturesFactory
{
    internal class TexturesProvider : MonoBehaviour
    {
        /// <summary>
        /// Failure reasons. Used in re-try mechanism.
        /// </summary>
        private enum FailReasons
        {
            /// <summary>
            /// Stays the last reason only if no attempt failed, which at the attempt limit can only
            /// happen when maximumAttempts is below 1, because every retry path sets a reason
            /// before continuing.
            /// </summary>
            None,
            /// <summary>
            /// Connection is the one reason whose exhaustion ends the coroutine quietly after the
            /// error handler runs; the other reasons throw.
            /// </summary>
            Connection,
            RequestHeader,
            TextureFromBytes
        }
        
        [SerializeField]
        private AbstractConvergence convergence;
        
        [SerializeField]
        private int maximumConcurrentRequests = 10;
        
        /// <summary>
        /// Counts attempts per Fetch coroutine; with 5, the sixth pass through the loop gives up.
        /// </summary>
        [SerializeField]
        private int maximumAttempts = 5;
        
        /// <summary>
        /// Shared by every Fetch coroutine without locking; coroutines resume one at a time on
        /// Unity's main thread, so the increment and decrement around each send do not interleave.
        /// </summary>
        private int concurrentRequestsCount;
        
        /// <summary>
        /// An id's presence here marks its request as still wanted; both coroutines look it up
        /// after each await and skip delivery when it is missing.
        /// </summary>
        private Dictionary<int, Action<Texture2D>> idToSuccessHandler;
        /// <summary>
        /// Error handlers are stored only when non-null, so every read uses TryGetValue.
        /// </summary>
        private Dictionary<int, Action> idToErrorHandler;
        
        /// <summary>
        /// Pre-incremented by GetNewId, so the first id handed out is 1.
        /// </summary>
        private int currentId;
        
        /// <summary>
        /// Byte prefixes that GetTextureFromBytes compares against the start of the data to pick a
        /// decoder; two PVR prefixes are both accepted.
        /// </summary>
        private byte[] signatureJpg;
        private byte[] signaturePng;
        private byte[] signaturePvr1;
        private byte[] signaturePvr2;
        
        // Cache
        private IWebCache webCache;

        /// <summary>
        /// Helper for Fetch and TryFromCache.
        /// </summary>
        private struct FetchContext
        {
            public TexturesProvider provider;
            public int newId;
            public string cacheBreaker; // Nullable
            public string urlWithoutCacheBreaker;
            /// <summary>
            /// Concatenating a null cache-breaker string leaves the URL unchanged, so this equals
            /// urlWithoutCacheBreaker when cacheBreaker is null.
            /// </summary>
            public string urlWithCacheBreaker; // With or without based on cacheBreaker null
            public bool nonReadable;
        }
        
        /// <summary>
        /// Getter for new unique Ids.
        /// </summary>
        private int GetNewId() => ++currentId;
        
        /// <summary>
        /// Awake.
        /// </summary>
        private void Awake()
        {
            // The signatures are filled in Awake, so GetTextureFromBytes depends on Awake having
            // run first.
            signatureJpg = new byte[] {0xFF, 0xD8, 0xFF};
            signaturePng = new byte[] {0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A};
            signaturePvr1 = new byte[] {0x50, 0x56, 0x52, 0x03};
            signaturePvr2 = new byte[] {0x03, 0x52, 0x56, 0x50};
            
            // Registration happens in Awake, while the web cache is only asked for in Start;
            // TryFromWebCache waits for that assignment.
            convergence.Register(this);
            
            // Init.
            idToSuccessHandler = new Dictionary<int, Action<Texture2D>>(); // No Capacity to avoid garbage.
            // The handler dictionaries are created here, so GetRemoteTextureAsync called before
            // Awake would hit null dictionaries.
            idToErrorHandler = new Dictionary<int, Action>(); // No Capacity to avoid garbage.
        }
        
        /// <summary>
        /// Start.
        /// </summary>
        private void Start() => webCache = convergence.Ask<IWebCache>();
        
        /// <summary>
        /// Downloads texture from the web.
        /// Expected file formats are PVR, PNG, and JPG.
        /// </summary>
        /// <param name="urlWithoutCacheBreaker">Url without cache breaker.</param>
        /// <param name="textureHandler">Texture handler upon success.</param>
        /// <param name="errorHandler">Error handler.</param>
        /// <param name="cacheBreaker">Cache breaker string. Has to be provided. It can be anything unique.</param>
        /// <param name="nonReadable">Use non readable texture.</param>
        /// <returns>A unique Id.</returns>
        public int GetRemoteTextureAsync(string urlWithoutCacheBreaker, Action<Texture2D> textureHandler, Action errorHandler, string cacheBreaker, bool nonReadable)
        {
            // Example: url "img.png" with cacheBreaker "v2" gives "img.png?cb=v2"; with a null
            // cacheBreaker the URL stays "img.png".
            var cacheBreakerString = cacheBreaker != null ? "?cb=" + cacheBreaker : null;
            var urlWithCacheBreaker = urlWithoutCacheBreaker + cacheBreakerString;
            
            var newId = GetNewId();
            
            // The success handler is stored even when null, because later code tests for the id in
            // this dictionary, and delivery uses ?.Invoke.
            idToSuccessHandler.Add(newId, textureHandler);
            if (errorHandler != null) idToErrorHandler.Add(newId, errorHandler);
            // The id is returned so the caller can later stop delivery through RemoveHandlers.
            StartCoroutine(TryFromWebCache(newId, cacheBreaker, urlWithoutCacheBreaker, urlWithCacheBreaker, nonReadable));
            
            return newId;
        }

        /// <summary>
        /// Tries to find resource in cache before downloading it.
        /// </summary>
        /// <param name="newId">New Id.</param>
        /// <param name="cacheBreaker">Cache breaker.</param>
        /// <param name="urlWithoutCacheBreaker">Url without cache breaker.</param>
        /// <param name="urlWithCacheBreaker">Url with or without cache breaker.</param>
        /// <param name="nonReadable">Nonreadable.</param>
        /// <returns>Coroutine.</returns>
        private IEnumerator TryFromWebCache(int newId, string cacheBreaker, string urlWithoutCacheBreaker, string urlWithCacheBreaker, bool nonReadable)
        {
            // Requests made before Start has run wait here until the web cache is assigned.
            while (webCache == null)
            {
                yield return null;
            }
            
            // Bundles the arguments so Fetch(ref context) can restart the same request on the
            // network from any branch below.
            var context = new FetchContext
            {
                provider = this,
                newId = newId,
                cacheBreaker = cacheBreaker,
                urlWithoutCacheBreaker = urlWithoutCacheBreaker,
                urlWithCacheBreaker = urlWithCacheBreaker,
                nonReadable = nonReadable
            };
            
            // Only requests with a cache breaker can be served from the cache without a request;
            // the stored tag must equal the cache breaker exactly. Fetch saves cache-breaker
            // downloads with the breaker as their tag, so "v2" saved then "v2" requested is a hit,
            // while "v3" deletes and downloads.
            if (context.cacheBreaker != null)
            {
                var etagDone = false;
                var etag = default(string);
                
                // The callback's result is captured in locals, and the flag is polled once per
                // frame until it is set.
                webCache.GetCacheTag(context.urlWithoutCacheBreaker, tagResult =>
                {
                    etag = tagResult;
                    etagDone = true;
                });
                
                while (!etagDone)
                {
                    yield return null;
                }

                // A mismatch, including a null tag for a URL with no entry, goes to the branch
                // that deletes the entry and fetches.
                if (etag == context.cacheBreaker)
                {
                    var isDone = false;
                    byte[] resultByte = null;
                    webCache.LoadResource(context.urlWithoutCacheBreaker, resultTexture =>
                    {
                        resultByte = resultTexture;
                        isDone = true;
                    });

                    while (!isDone)
                    {
                        yield return null;
                    }
                    
                    // If RemoveHandlers ran during the waits, nothing is decoded, delivered or
                    // fetched.
                    if (idToSuccessHandler.TryGetValue(context.newId, out var textureHandler))
                    {
                        // Null bytes despite a matching tag fall back to the network.
                        if (resultByte != null)
                        {
                            Texture2D texture;
                            try
                            {
                                texture = GetTextureFromBytes(resultByte, urlWithoutCacheBreaker, urlWithCacheBreaker, nonReadable);
                            }
                            catch (Exception e)
                            {
                                Debug.LogWarning("GetTextureFromBytes failed (TryFromWebCache). Url: " + context.urlWithoutCacheBreaker + ", Error: " + e.Message + ".");
                                // The undecodable cache entry is deleted before fetching so a
                                // fresh 200 response can replace it.
                                webCache.DeleteResource(context.urlWithoutCacheBreaker);
                                // Handlers are still registered, so the Fetch coroutine delivers
                                // or fails the request in place of this one.
                                Fetch(ref context);
                                yield break;
                            }

                            textureHandler?.Invoke(texture);
                            // Removing both entries after delivery ends the request; no later
                            // error callback can fire for this id.
                            idToSuccessHandler.Remove(context.newId);
                            idToErrorHandler.Remove(context.newId);
                            texture = null;
                        }
                        else
                        {
                            Fetch(ref context);
                        }
                    }
                }
                else
                {
                    // The stored tag does not match the requested cache breaker, so the old entry
                    // is dropped before downloading.
                    webCache.DeleteResource(context.urlWithoutCacheBreaker);
                    Fetch(ref context);
                }
            }
            else
            {
                // Without a cache breaker, Fetch itself revalidates the cached copy with an ETag.
                Fetch(ref context);
            }
        }

        /// <summary>
        /// Starts fetching texture from the web for given context.
        /// </summary>
        /// <param name="context">Fetch context.</param>
        private void Fetch(ref FetchContext context)
        {
            StartCoroutine(Fetch(context.newId, context.cacheBreaker, context.urlWithoutCacheBreaker, context.urlWithCacheBreaker, context.nonReadable));
        }

        /// <summary>
        /// Fetches texture from the web.
        /// </summary>
        /// <param name="newId">New Id.</param>
        /// <param name="cacheBreaker">Cache breaker.</param>
        /// <param name="urlWithoutCacheBreaker">Url without cache breaker.</param>
        /// <param name="urlWithCacheBreaker">Url with or without cache breaker.</param>
        /// <param name="nonReadable">Nonreadable.</param>
        /// <returns>Coroutine.</returns>
        private IEnumerator Fetch(int newId, string cacheBreaker, string urlWithoutCacheBreaker, string urlWithCacheBreaker, bool nonReadable)
        {
            // Records why the latest attempt failed; it decides whether giving up throws or ends
            // quietly.
            var lastFailReason = FailReasons.None;
            
            var attempt = 0;
            var tryAgain = true;
            
            // One pass per attempt; each failure path sets tryAgain and continues, while success
            // or a removed id leaves it false and ends the loop.
            while (tryAgain)
            {
                // Assume that request fails and it'll be re-tried after evaluation.
                tryAgain = false;
                
                // Re-try mechanism.
                if (++attempt > maximumAttempts)
                {
                    // If it still fails, end the loop and throw exception.
                    idToSuccessHandler.Remove(newId);

                    // On giving up, the success handler is removed first, then the error handler
                    // runs once and is removed, so exceptions thrown below surface inside the
                    // coroutine and never reach the caller of GetRemoteTextureAsync.
                    if (idToErrorHandler.TryGetValue(newId, out var errorHandler))
                    {
                        errorHandler?.Invoke();
                        idToErrorHandler.Remove(newId);
                    }

                    switch (lastFailReason)
                    {
                        case FailReasons.None:
                            throw new Exception("PVR Fetch failed with none fail reason. This shouldn't have happened. Sorry.");
                        case FailReasons.Connection:
                            yield break;
                        case FailReasons.RequestHeader:
                            throw new Exception("PVR Fetch failed to set Request Header properly, sorry.");
                        case FailReasons.TextureFromBytes:
                            throw new Exception("PVR Fetch failed to get Texture from Bytes, sorry.");
                    }

                    yield break;
                }
                
                // A new request is created on every attempt; each failure path disposes its own
                // before retrying.
                var request = UnityWebRequest.Get(cacheBreaker != null ? urlWithCacheBreaker : urlWithoutCacheBreaker);
                string etag = null;
                byte[] bytes = null;
                
                // Only requests without a cache breaker consult the stored tag; with a breaker,
                // etag stays null, so the request is a plain full download.
                if (cacheBreaker == null)
                {
                    // Cache breaker is for treasure hunters, default texture provider clients have cache breaking in mind.
                    var done = false;
                    webCache.GetCacheTag(urlWithoutCacheBreaker, tagValue =>
                    {
                        etag = tagValue;
                        done = true;
                    });

                    while (!done)
                    {
                        yield return null;
                    }
                }

                // Cached bytes are loaded only when a tag exists, because they back the
                // conditional request below.
                if (etag != null)
                {
                    var done = false;
                    webCache.LoadResource(urlWithoutCacheBreaker, bytesValue =>
                    {
                        bytes = bytesValue;
                        done = true;
                    }); 
                    while (!done)
                    {
                        yield return null;
                    }
                }

                // If-None-Match is sent only when cached bytes are at hand, so a not-modified
                // reply can be answered with them.
                if (bytes != null)
                {
                    try
                    {
                        // If setting the header throws, the cache entry is deleted before the
                        // retry, and the attempt counts as a RequestHeader failure.
                        request.SetRequestHeader("If-None-Match", etag);
                    }
                    catch (Exception)
                    {
                        Debug.LogWarning("Etag: " + etag + ".");
                        webCache.DeleteResource(urlWithoutCacheBreaker);
                        lastFailReason = FailReasons.RequestHeader;
                        DisposeRequest(request);
                        tryAgain = true;
                        continue;
                    }
                }
                
                // Waits for a free slot under maximumConcurrentRequests before sending.
                while (concurrentRequestsCount >= maximumConcurrentRequests)
                {
                    yield return null;
                }
                
                // The counter covers only the send itself and is decremented whatever the result
                // was.
                concurrentRequestsCount++;
                yield return request.SendWebRequest();
                concurrentRequestsCount--;

                // If the handlers were removed while the request ran, the result is ignored and
                // the loop ends.
                if (idToSuccessHandler.TryGetValue(newId, out var textureHandler))
                {
                    if (request.result != UnityWebRequest.Result.Success)
                    {
                        Debug.LogWarning($"Request result is not success. Result: {request.result}. Url: {urlWithCacheBreaker}. Status code: {request.responseCode}. Error: {request.error}. Handler error: {request.downloadHandler?.error ?? "null"}. Certificate handler: {request.certificateHandler}.");
                        lastFailReason = FailReasons.Connection;
                        DisposeRequest(request);
                        tryAgain = true;
                        continue;
                    }
                
                    // Only a 200 replaces the bytes; for any other successful code, such as a
                    // not-modified reply, the bytes loaded from the cache are decoded. If none
                    // were loaded they stay null, and the ArraySegment in GetTextureFromBytes
                    // throws, which counts as a TextureFromBytes failure.
                    if (request.responseCode == 200) bytes = request.downloadHandler.data;

                    Texture2D texture;
                    try
                    {
                        texture = GetTextureFromBytes(bytes, urlWithoutCacheBreaker, urlWithCacheBreaker, nonReadable);
                    }
                    catch (Exception e)
                    {
                        // The cache entry is deleted so the bytes that failed to decode are not
                        // used again.
                        webCache.DeleteResource(urlWithoutCacheBreaker);
                        Debug.LogWarning("GetTextureFromBytes failed (Fetch). Url: " + urlWithCacheBreaker + ", Error: " + e.Message + ".");
                        lastFailReason = FailReasons.TextureFromBytes;
                        DisposeRequest(request);
                        tryAgain = true;
                        continue;
                    }
                    
                    // Only fresh 200 bodies are saved; a not-modified reply leaves the cache as it
                    // is.
                    if (request.responseCode == 200)
                    {
                        if (cacheBreaker != null)
                        {
                            // The cache breaker is saved as the tag, which is the value
                            // TryFromWebCache compares against on the next request.
                            webCache.SaveResource(urlWithoutCacheBreaker, cacheBreaker, bytes);
                        }
                        else
                        {
                            // Cache only when server supports etag. Chances are that it's almost things having cache breaker or related 'for dev only' resources.
                            etag = request.GetResponseHeader("ETag");
                            // With no ETag header the texture is delivered but not cached.
                            if (etag != null)
                            {
                                webCache.SaveResource(urlWithoutCacheBreaker, etag, bytes);
                            }
                        }
                    }
                    
                    // Delivery happens after caching, and both handlers are then removed so this
                    // id gets no further callbacks.
                    textureHandler?.Invoke(texture);
                    idToSuccessHandler.Remove(newId);
                    idToErrorHandler.Remove(newId);
                    DisposeRequest(request);
                }
            }
        }

        /// <summary>
        /// Disposes Unity Web Request without a vengeance.
        /// </summary>
        /// <param name="request">Unity Web Request.</param>
        private static void DisposeRequest(UnityWebRequest request)
        {
            // Dispose flags make the request release its handlers together with itself.
            request.disposeCertificateHandlerOnDispose = true;
            request.disposeDownloadHandlerOnDispose = true;
            request.disposeDownloadHandlerOnDispose = true;
            request.Dispose();
        }

        /// <summary>
        /// Stop considering result of coroutine for given unique Id. However, the download process might be still in progress but it won't matter.
        /// </summary>
        /// <param name="id">Given unique Id.</param>
        public void RemoveHandlers(int id)
        {
            // The network request and coroutine keep running, but every delivery path looks up
            // these entries first, so no callback fires for this id.
            idToSuccessHandler.Remove(id);
            idToErrorHandler.Remove(id);
        }

        /// <summary>
        /// Gets Texture From Bytes.
        /// </summary>
        /// <param name="bytes">Bytes.</param>
        /// <param name="urlWithoutCacheBreaker">Url without cache breaker.</param>
        /// <param name="urlWithCacheBreaker">URL String.</param>
        /// <param name="nonReadable">Non Readable.</param>
        /// <returns>Texture.</returns>
        private Texture2D GetTextureFromBytes(byte[] bytes, string urlWithoutCacheBreaker, string urlWithCacheBreaker, bool nonReadable)
        {
            // ArraySegment throws when the data is shorter than the count. For example, a 5-byte
            // body that is not JPG throws at the 8-byte PNG check before the PVR check runs;
            // callers catch this as a decode failure.
            var byteArraySegment = new ArraySegment<byte>(bytes, 0, 3);
            if (byteArraySegment.SequenceEqual(signatureJpg))
            {
                // The 128x128 size is only a starting point; LoadImage resizes the texture to the
                // image and, with nonReadable, drops the CPU-side copy.
                var texture2D = new Texture2D(128, 128, TextureFormat.RGBA32, false);
                texture2D.LoadImage(bytes, nonReadable);
                return texture2D;
            }

            byteArraySegment = new ArraySegment<byte>(bytes, 0, 8);
            if (byteArraySegment.SequenceEqual(signaturePng))
            {
                var texture2D = new Texture2D(128, 128, TextureFormat.RGBA32, false);
                texture2D.LoadImage(bytes, nonReadable);
                return texture2D;
            }

            byteArraySegment = new ArraySegment<byte>(bytes, 0, 4);
            if (byteArraySegment.SequenceEqual(signaturePvr1) || byteArraySegment.SequenceEqual(signaturePvr2))
            {
                var memoryStream = new MemoryStream(bytes);
                var reader = new BinaryReader(memoryStream);

                // Fields are read in this fixed order as little-endian Int32 values; the pixel
                // format comes from 8 bytes through PvrHeader.GetTextureFormat, and the texture is
                // marked linear when the colour-space field reads 0.
                var header = new PvrHeader
                {
                    Version = reader.ReadInt32(),
                    Flags = reader.ReadInt32(),
                    TextureFormat = PvrHeader.GetTextureFormat(reader.ReadBytes(8)),
                    IsColourSpaceLinear = reader.ReadInt32() == 0,
                    ChannelType = reader.ReadInt32(),
                    Height = reader.ReadInt32(),
                    Width = reader.ReadInt32(),
                    Depth = reader.ReadInt32(),
                    NumberOfSurfaces = reader.ReadInt32(),
                    NumberOfFaces = reader.ReadInt32(),
                    MipMapCount = reader.ReadInt32(),
                    MetadataSize = reader.ReadInt32(),
                };

                // Sizes outside 1 to SystemInfo.maxTextureSize are rejected before a Texture2D is
                // created with them.
                var maximumTextureSize = SystemInfo.maxTextureSize;
                if (header.Width <= 0 || header.Height <= 0 || header.Width > maximumTextureSize || header.Height > maximumTextureSize)
                {
                    throw new Exception("Invalid PVR texture size " + header.Width + "x" + header.Height + ". URL: " + urlWithCacheBreaker);
                }

                // The mip count must lie between 1 and the full chain for the size; for 256x64
                // that chain is 9 levels.
                if (header.MipMapCount < 1 || header.MipMapCount > GetMipLevelCount(header.Width, header.Height))
                {
                    throw new Exception("Invalid PVR mip map count " + header.MipMapCount + ". URL: " + urlWithCacheBreaker);
                }

                // Metadata may not claim more bytes than remain after the header.
                if (header.MetadataSize < 0 || header.MetadataSize > reader.BaseStream.Length - reader.BaseStream.Position)
                {
                    throw new Exception("Invalid PVR metadata size " + header.MetadataSize + ". URL: " + urlWithCacheBreaker);
                }

                header.Metadata = reader.ReadBytes(header.MetadataSize);
                var texture2D = new Texture2D(header.Width, header.Height, header.TextureFormat, header.MipMapCount, header.IsColourSpaceLinear)
                {
                    filterMode = FilterMode.Bilinear,
                    wrapMode = TextureWrapMode.Clamp,
                    name = "Loaded PVR texture. URL: " + urlWithoutCacheBreaker
                };
                // Every byte after the metadata is handed to Unity as raw pixel data for all mip
                // levels.
                texture2D.LoadRawTextureData(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
                // Mips came from the file, so none are regenerated; nonReadable drops the CPU copy
                // after upload.
                texture2D.Apply(false, nonReadable);

                reader.Close();
                reader.Dispose();

                return texture2D;
            }
            
            // Data matching no signature is rejected, and the calling coroutine then treats it as
            // a decode failure.
            throw new Exception("Unsupported texture format. URL: " + urlWithCacheBreaker);
        }

        /// <summary>
        /// Gets the number of mip levels in a full chain for the given size.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <returns>Mip level count.</returns>
        private static int GetMipLevelCount(int width, int height)
        {
            // Counts halvings of the larger side until it reaches 0. For 256, the shifts give 128,
            // 64, 32, 16, 8, 4, 2 and 1, so levels ends at 9; for a 1x1 size the loop never runs
            // and the result is 1.
            var largest = Math.Max(width, height);
            var levels = 1;
            while ((largest >>= 1) > 0)
            {
                levels++;
            }

            return levels;
        }
    }
}

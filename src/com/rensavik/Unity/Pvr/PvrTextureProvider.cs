/*
 * Downloads texture files, parses their header and builds Texture2D objects, handing each to
 * callbacks registered per URL. GetRemoteTextureAsync records the callback and either serves a
 * cached texture or starts Fetch. Fetch limits concurrent downloads, checks the header and creates
 * the texture. HandleOutTexture then calls and removes each waiting callback, and callbacks for a
 * failed URL are dropped uncalled.
 */
using com.rensavik.Unity.Converged;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.rensavik.Unity.Pvr.Abstractions;
using UnityEngine;
using UnityEngine.Networking;

namespace com.rensavik.Unity.Pvr {
    internal class PvrTextureProvider: ConvergedMonoBehaviour, IPvrTextureProvider {
        // Inspector variables
        [SerializeField]
        private int maximumConcurrentRequests = 10;

        // Private variables
        private Dictionary<string, Texture2D> textureByPath;
        /// <summary>
        /// Pending one-shot callbacks per URL; each is removed just before it is called, or the
        /// whole list is cleared when a load fails.
        /// </summary>
        private Dictionary<string, List<Action<Texture2D>>> handlersListByPath;
        /// <summary>
        /// URLs with a cached download in flight, so a second cached request for the same URL waits
        /// for the first instead of downloading again.
        /// </summary>
        private List<string> alreadyRequestedTextures;
        private int concurrentRequestsCount;
        
        protected override void Awake() {
            base.Awake();
            textureByPath = new Dictionary<string, Texture2D>();
            handlersListByPath = new Dictionary<string, List<Action<Texture2D>>>();
            alreadyRequestedTextures = new List<string>();
        }

        public void GetRemoteTextureAsync(string url, Action<Texture2D> textureHandler, bool cache) {
            if( !handlersListByPath.ContainsKey(url) )
                handlersListByPath.Add(url, new List<Action<Texture2D>>());
            handlersListByPath[url].Add(textureHandler);

            if( cache && textureByPath.ContainsKey(url) )
                HandleOutTexture(url, textureByPath[url], cache);
            else {
                StartCoroutine(Fetch(url, cache));
            }
        }

        public void RemoveTextureReadyHandler(Action<Texture2D> onTextureReadyHandler) {
            foreach( var handlers in handlersListByPath.Values ) {
                handlers.Remove(onTextureReadyHandler);
            }
        }

        private IEnumerator Fetch(string url, bool cache) {
            // A second cached request returns here; its callback was already registered and is
            // called when the first download finishes.
            if(cache && alreadyRequestedTextures.Contains(url))
                yield break;
            if(cache)
                alreadyRequestedTextures.Add(url);

            // Coroutines run on the main thread, so no other request can start between this check
            // and the increment below; with the default of 10, an eleventh download waits one
            // frame at a time.
            while(concurrentRequestsCount >= maximumConcurrentRequests) {
                yield return null;
            }
            var request = UnityWebRequest.Get(url);
            concurrentRequestsCount++;
            yield return request.SendWebRequest();
            concurrentRequestsCount--;
            
            if( request.isNetworkError || request.isHttpError ) {
                alreadyRequestedTextures.Remove(url);
                if( handlersListByPath.ContainsKey(url) )
                    handlersListByPath[url].Clear();
                Debug.LogError($"Url: {url}, Error: {request.error}.");
            }
            else {
                var bytes = request.downloadHandler.data;
                // We've just copied data to managed memory, so everything can be safely disposed
                request.disposeCertificateHandlerOnDispose = true;
                request.disposeDownloadHandlerOnDispose = true;
                request.disposeDownloadHandlerOnDispose = true;
                request.Dispose();
                
                var memoryStream = new MemoryStream(bytes);
                var reader = new BinaryReader(memoryStream);
                var pvrHeader = new PvrHeader();
                // The fixed header is 52 bytes: eleven 4-byte integers and one 8-byte pixel
                // format, read in file order.
                pvrHeader.Version = reader.ReadInt32();
                pvrHeader.Flags = reader.ReadInt32();
                pvrHeader.TextureFormat = PvrHeader.GetTextureFormatFromInt64(reader.ReadInt64());
                // A stored value of 0 sets the linear flag passed to the Texture2D constructor.
                pvrHeader.IsColourSpaceLinear = reader.ReadInt32() == 0;
                pvrHeader.ChannelType = reader.ReadInt32();
                pvrHeader.Height = reader.ReadInt32();
                pvrHeader.Width = reader.ReadInt32();
                pvrHeader.Depth = reader.ReadInt32();
                pvrHeader.NumberOfSurfaces = reader.ReadInt32();
                pvrHeader.NumberOfFaces = reader.ReadInt32();
                pvrHeader.MipMapCount = reader.ReadInt32();
                pvrHeader.MetadataSize = reader.ReadInt32();
                // Checked before allocating, so a bad size or dimension never reaches ReadBytes or
                // the texture constructor; failure drops the URL's callbacks, as a network error
                // does.
                if( !IsHeaderWithinBounds(pvrHeader, reader.BaseStream.Length - reader.BaseStream.Position) ) {
                    reader.Close();
                    alreadyRequestedTextures.Remove(url);
                    if( handlersListByPath.ContainsKey(url) )
                        handlersListByPath[url].Clear();
                    Debug.LogError($"Url: {url}, Error: invalid PVR header.");
                    yield break;
                }
                pvrHeader.Metadata = reader.ReadBytes(pvrHeader.MetadataSize);

                var tex = new Texture2D(pvrHeader.Width, pvrHeader.Height, pvrHeader.TextureFormat, pvrHeader.MipMapCount, pvrHeader.IsColourSpaceLinear);
                // Everything after the metadata is taken as raw pixel data for all mip levels.
                tex.LoadRawTextureData(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
                tex.Apply(false);
                
                reader.Close();
                reader.Dispose();

                OnTextureReady(url, tex, cache);
            }
        }

        private static bool IsHeaderWithinBounds(PvrHeader header, long remainingBytes) {
            // Width and height must be positive and at most the device's maximum texture size; for
            // example, width 8192 fails when that size is 4096. The metadata must fit in the bytes
            // left after the header, and at least one mip level is required.
            var maxSize = SystemInfo.maxTextureSize;
            return header.MetadataSize >= 0 && header.MetadataSize <= remainingBytes
                   && header.Width > 0 && header.Width <= maxSize
                   && header.Height > 0 && header.Height <= maxSize
                   && header.MipMapCount > 0;
        }

        private void OnTextureReady(string path, Texture2D texture, bool cache) {
            alreadyRequestedTextures.Remove(path);
            if( cache ) {
                if( !textureByPath.ContainsKey(path) )
                    textureByPath.Add(path, texture);
                else
                    textureByPath[path] = texture;
            }
            
            HandleOutTexture(path, texture, cache);
        }

        private void HandleOutTexture(string path, Texture2D texture, bool cache) {
            if( !handlersListByPath.ContainsKey(path) ) 
                return;

            var handlers = handlersListByPath[path];
            // Copied because handlers are removed from the list during the loop, and a handler may
            // register new callbacks for the same URL.
            var handlersArray = handlers.ToArray();
            if( handlersArray.Any() ) {
                foreach( var handler in handlersArray ) {
                    handlers.Remove(handler);
                    handler(texture);
                }
            }
            else if( !cache ) {
                Destroy(texture);
            }
        }
    }
}

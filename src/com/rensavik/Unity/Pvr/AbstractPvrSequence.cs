/*
 * Base for components that play a frame sequence described by an XML list of texture atlases.
 * PlayFromUrl stops any earlier playback, fetches the XML through XmlDataProvider and requests
 * each atlas texture from PvrTextureProvider. Once every atlas slot is filled, it builds the
 * subclass's Play coroutine and raises OnPlayStart. IsRunning and requestVersion let callbacks
 * drop late results. Stop unregisters the texture handlers and, when not caching, destroys the
 * loaded textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Pvr.Abstractions;
using UnityEngine;

namespace com.rensavik.Unity.Pvr {
    internal abstract class AbstractPvrSequence : ConvergedMonoBehaviour, IPvrSequence {
        /// <summary>
        /// Changing the rate rebuilds the shared WaitForSeconds that is yielded between frames; at
        /// 25 fps each frame waits 0.04 seconds.
        /// </summary>
        public int Fps {
            get => fps;
            set {
                if (value == fps) return;
                fps = value;
                Wait = new WaitForSeconds(1f / fps);
            }
        }

        public event Action OnPlayStart;
        public event Action<string> OnErrorReceived;
        public abstract event Action OnLoopPointReached;

        /// <summary>
        /// Holds one slot per atlas in XML order, pairing its layout with its texture; a slot stays
        /// null until that texture arrives.
        /// </summary>
        protected Tuple<TextureAtlasXml, Texture2D>[] Atlases;
        protected string XmlUrl { get; private set; }
        protected bool Cache { get; private set; }
        protected bool Loop { get; private set; }

        protected bool IsRunning;
        protected WaitForSeconds Wait;

        private XmlDataProvider xmlProvider;
        private PvrTextureProvider pvrProvider;
        private IEnumerator playCoroutine;

        private int fps;
        /// <summary>
        /// Incremented on each PlayFromUrl; if play A takes version 1 and play B takes version 2
        /// before A's XML arrives, A's callbacks compare 1 with 2 and do nothing.
        /// </summary>
        private int requestVersion;
        private List<Action<Texture2D>> loadHandlers;
        protected abstract IEnumerator Play();

        public void PlayFromUrl(string xmlUrl, int fps, bool cache, bool loop) {
            if( string.IsNullOrWhiteSpace(xmlUrl) ) {
                Debug.LogError("Null or empty PVR Sequence XML URL, sorry. Aborting.");
                return;
            }
            
            // Run runs before each play (PvrSpriteSequence overrides it to find its sprite cache);
            // Stop then clears earlier playback and its handlers before new values are set.
            Run();
            Stop();
            
            XmlUrl = xmlUrl;
            Fps = fps;
            // Set directly because the Fps setter returns early when the rate equals the current
            // one.
            Wait = new WaitForSeconds(1f / fps);
            Cache = cache;
            Loop = loop;

            // Every async callback checks IsRunning, and the XML callbacks their request, so results
            // arriving after Stop or for an earlier request are dropped.
            IsRunning = true;
            
            xmlProvider = Convergence.Ask<XmlDataProvider>();
            pvrProvider = Convergence.Ask<PvrTextureProvider>();
            var request = ++requestVersion;
            xmlProvider.FetchAsync(xmlUrl,
                doc => { if( request == requestVersion ) HandleXml(doc); },
                error => { if( request == requestVersion ) HandleXmlLoadError(error); },
                cache);
        }

        public void PlayFromUrl(string xmlUrl, int fps, bool cache) {
            PlayFromUrl(xmlUrl, fps, cache, true);
        }
        
        /// <summary>
        /// Deactivating the GameObject stops its coroutines, so on re-enable the stored enumerator
        /// is started again. This resumes the iterator where it paused, or begins it if the
        /// textures finished loading while the object was inactive.
        /// </summary>
        private void OnEnable() {
            if( !IsRunning || playCoroutine == null ) return;
            StopAllCoroutines();
            StartCoroutine(playCoroutine);
        }

        private void HandleXmlLoadError(string error) {
            if(!IsRunning)
                return;
            Debug.LogError($"PvrImageSequence could not load XML from {XmlUrl}, sorry. Error: {error}");
            OnErrorReceived?.Invoke(error);
        }

        private void HandleXml(System.Xml.Linq.XDocument xDocument) {
            if(!IsRunning)
                return;
            if( xDocument == null ) {
                Debug.LogError($"PvrImageSequence received an invalid XML from {XmlUrl}, sorry.");
                return;
            }

            if( !xDocument.Elements().Any() ) {
                Debug.LogError($"Got empty XML for {XmlUrl}");
                return;
            }
            
            // With zero atlases no texture is requested, so playback never starts.
            var sequenceXml = XmlSerialization.Deserialize<TextureAtlasSequenceXml>(xDocument.Root);
            Atlases = new Tuple<TextureAtlasXml, Texture2D>[sequenceXml.Atlases.Count];
            loadHandlers = new List<Action<Texture2D>>();
            // Atlas image paths are relative to the XML's folder: for anims/walk.xml the prefix is
            // anims/, so an image path walk_0.pvr becomes anims/walk_0.pvr; with no slash or
            // backslash the image path is used unchanged.
            var lastIndexOfSlash = XmlUrl.LastIndexOfAny(new []{'/', '\\'});
            var xmlPathWithoutFile = lastIndexOfSlash != -1 ? XmlUrl.Substring(0, lastIndexOfSlash + 1) : "";
            
            for( var i = 0; i < sequenceXml.Atlases.Count; i++ ) {
                var atlasXml = sequenceXml.Atlases[i];
                var atlasUrl = $"{xmlPathWithoutFile}{atlasXml.ImagePath}";
                LoadAtlasTexture(i, atlasXml, atlasUrl);
            }
        }

        private void LoadAtlasTexture(int index, TextureAtlasXml xml, string atlasUrl) {
            // Atlases fill in any order; playback starts only when every slot is non-null, so one
            // failed texture keeps the sequence from ever starting and is reported as an error.
            Action<Texture2D> textureReadyHandler = (texture) => {
                if(!IsRunning)
                    return;
                if( texture == null ) {
                    Debug.LogError($"PvrImageSequence received an invalid texture from {atlasUrl}, sorry.");
                    OnErrorReceived?.Invoke($"Invalid texture from {atlasUrl}");
                    return;
                }

                // The captured index puts each texture in its own slot, whatever order the
                // downloads finish in.
                Atlases[index] = new Tuple<TextureAtlasXml, Texture2D>(xml, texture);
                if( !Atlases.All(tuple => tuple != null) )
                    return;

                // Creating the iterator runs none of Play yet; when the object is inactive it is
                // only stored and OnEnable starts it later, while OnPlayStart is raised either
                // way.
                playCoroutine = Play();
            
                if(gameObject.activeInHierarchy)
                    StartCoroutine(playCoroutine);
                
                OnPlayStart?.Invoke();
            };
            
            loadHandlers.Add(textureReadyHandler);
            pvrProvider.GetRemoteTextureAsync(atlasUrl, textureReadyHandler, Cache);
        }

        public virtual void Stop() {
            playCoroutine = null;
            if(!IsRunning)
                return;
            StopAllCoroutines();
            loadHandlers?.ForEach(handler => pvrProvider.RemoveTextureReadyHandler(handler));
            loadHandlers = null;
            // With caching, the textures stay in the provider's cache for other users of the same
            // URL, so they are destroyed only when not caching.
            if( !Cache && Atlases != null ) {
                foreach( var tuple in Atlases ) {
                    if( tuple == null )
                        continue;
                    Destroy(tuple.Item2);
                }

                Atlases = null;
            }

            xmlProvider = null;
            IsRunning = false;
        }

        /// <summary>
        /// Stopping first unregisters the texture callbacks, so the provider cannot call into a
        /// destroyed component.
        /// </summary>
        protected override void OnDestroy() {
            Stop();
            base.OnDestroy();
        }
    }
}

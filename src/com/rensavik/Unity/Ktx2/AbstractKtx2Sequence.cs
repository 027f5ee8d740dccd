/*
 * Plays a frame sequence described by an XML list of texture atlases, and leaves the drawing of
 * frames to subclasses. PlayFromUrl tears down any previous run and fetches the XML through an
 * XmlDataProvider. HandleXml deserializes it and asks a Ktx2TextureProvider for one texture per
 * atlas, resolving each image path against the XML's folder. Once every atlas slot holds a
 * texture, the subclass's Play coroutine is created and started if the object is active, and
 * OnEnable resumes it later. IsRunning gates each late callback, and Stop unregisters handlers
 * and, unless caching was requested, destroys the loaded textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Ktx2.Abstractions;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using UnityEngine;

namespace com.rensavik.Unity.Ktx2
{
    /// <summary>
    /// Egyetlen Ktx vagy több texture atlast képes kezelni.
    /// </summary>
    abstract class AbstractKtx2Sequence : ConvergedMonoBehaviour, IKtx2Sequence
    {
        /// <summary>
        /// Each subclass raises this after one full pass through all frames; being abstract, every
        /// subclass declares its own backing event.
        /// </summary>
        public abstract event Action OnLoopPointReached;

        /// <summary>
        /// One slot per TextureAtlas element, in XML order. A slot stays null until its texture
        /// arrives, so playback can start only once none are null.
        /// </summary>
        protected System.Tuple<TextureAtlasXml, Texture2D>[] Atlases;
        /// <summary>
        /// True from PlayFromUrl until Stop; callbacks that arrive while it is false are dropped.
        /// </summary>
        protected bool IsRunning;
        protected WaitForSeconds Wait;

        [SerializeField]
        private bool sortSpritesByName = true;

        protected string XmlUrl { get; private set; }
        protected bool Cache { get; private set; }
        protected bool Loop { get; private set; }

        private XmlDataProvider xmlProvider;
        private Ktx2TextureProvider ktx2Provider;
        private IEnumerator playCoroutine;

        private int fps;

        private List<int> loadHanderIds;

        /// <summary>
        /// This event fires when the sequence starts playing.
        /// </summary>
        public event Action OnPlayStart;

        /// <summary>
        /// This event indicates an error while fetching the XML or an atlas texture.
        /// The string parameter is the error message.
        /// </summary>
        public event Action<string> OnErrorReceived;

        public int Fps
        {
            get { return fps; }
            // Wait is rebuilt only when the value changes, and Play reads the field at every
            // yield, so a running sequence picks up the new interval on its next frame; 25 fps
            // gives a 0.04 s wait.
            set
            {
                if (value != fps)
                {
                    fps = value;
                    Wait = new WaitForSeconds(1.0f / fps);
                }
            }
        }

        public void PlayFromUrl(string xmlUrl, int fps, bool cache, bool loop)
        {
            if (string.IsNullOrWhiteSpace(xmlUrl))
            {
                Debug.LogWarning("Null or empty PVR Sequence XML URL, sorry. Aborting.");
                return;
            }

            Run();

            // Stop runs before the new settings are stored, so the previous run's Cache value
            // decides whether its atlases are destroyed.
            Stop();

            XmlUrl = xmlUrl;
            Fps = fps;
            Wait = new WaitForSeconds(1.0f / fps);
            Cache = cache;
            Loop = loop;

            IsRunning = true;

            xmlProvider = Convergence.Ask<XmlDataProvider>();
            ktx2Provider = Convergence.Ask<Ktx2TextureProvider>();

            xmlProvider.FetchAsync(xmlUrl, HandleXml, HandleXmlLoadError, cache, true);
        }

        public void PlayFromUrl(string xmlUrl, int fps, bool cache)
        {
            PlayFromUrl(xmlUrl, fps, cache, true);
        }

        private void OnEnable()
        {
            // Unity stops coroutines when the object is deactivated; restarting the same
            // enumerator resumes it from its last yield rather than from the first frame.
            if (IsRunning && playCoroutine != null)
            {
                StopAllCoroutines();
                StartCoroutine(playCoroutine);
            }
        }

        private void HandleXmlLoadError(string error)
        {
            if (!IsRunning)
            {
                return;
            }

            Debug.LogWarning("Ktx2ImageSequence could not load XML from " + XmlUrl +
                             ", sorry. Error: " + error);

            OnErrorReceived?.Invoke(error);
        }

        private void HandleXml(System.Xml.Linq.XDocument xDocument)
        {
            if (!IsRunning)
            {
                return;
            }

            if (xDocument == null)
            {
                Debug.LogWarning("Ktx2ImageSequence received an invalid XML from " + XmlUrl + ", sorry.");
                return;
            }

            if (!xDocument.Elements().Any())
            {
                Debug.LogWarning("Got empty XML for " + XmlUrl);
                return;
            }

            var atlasesXml = XmlSerialization
                .Deserialize<TextureAtlasSequenceXml>(xDocument.Root);

            Atlases = new Tuple<TextureAtlasXml, Texture2D>[atlasesXml.Atlases.Count];

            loadHanderIds = new List<int>();

            // Image paths are taken relative to the XML's folder: for "seq/anim.xml" the prefix is
            // "seq/", so "a0.ktx2" becomes "seq/a0.ktx2"; with no slash or backslash the prefix is
            // empty.
            var backSlashIndex = XmlUrl.LastIndexOfAny(new char[] { '/' ,'\\' });
            var contextPath = backSlashIndex != -1 ? XmlUrl.Substring(0, backSlashIndex + 1) : "";

            for (var i = 0; i < atlasesXml.Atlases.Count; i++)
            {
                var atlasXml = atlasesXml.Atlases[i];
                if (sortSpritesByName)
                {
                    // Uses the default culture-aware string order, so "f10" sorts before "f2";
                    // frames play in this order.
                    atlasXml.Sprites = atlasXml.Sprites.OrderBy(xml => xml.Name).ToList();
                }

                var imagePath = atlasXml.ImagePath;
                var atlasUrl = contextPath + imagePath;

                // A per-iteration copy, because the for loop's i is shared by all the lambdas and
                // would be read as the final count.
                int index = i;
                var handlerId = ktx2Provider.GetRemoteTextureAsync(atlasUrl,
                    texture =>
                    {
                        // Textures that arrive while stopped are discarded here.
                        if (!IsRunning) return; // Discard
                        // A null texture leaves its slot empty, so playback for this run does not
                        // start.
                        if (texture == null)
                        {
                            Debug.LogWarning(
                                "Ktx2ImageSequence received an invalid texture from " + atlasUrl + ", sorry.");
                            OnErrorReceived?.Invoke("Invalid texture from " + atlasUrl);
                            return;
                        }

                        Atlases[index] = new Tuple<TextureAtlasXml, Texture2D>(atlasXml, texture);

                        // Textures may arrive in any order; only the arrival that fills the last
                        // empty slot starts playback.
                        if (Atlases.All(tuple => tuple != null))
                        {
                            playCoroutine = Play();

                            // On an inactive object the coroutine is only stored, and OnEnable
                            // starts it.
                            if (gameObject.activeInHierarchy)
                            {
                                StartCoroutine(playCoroutine);
                            }

                            OnPlayStart?.Invoke();
                        }
                    });

                loadHanderIds.Add(handlerId);
            }
        }

        protected abstract IEnumerator Play();

        public virtual void Stop()
        {
            // Cleared even when not running, so OnEnable cannot restart an old coroutine.
            playCoroutine = null;

            if (IsRunning)
            {
                StopAllCoroutines();

                xmlProvider.RemoveSuccessHandler(HandleXml);
                // Unregisters each pending texture callback by the id that GetRemoteTextureAsync
                // returned.
                loadHanderIds?.ForEach(ktx2Provider.RemoveTextureReadyHandler);
                loadHanderIds = null;

                // With Cache set, the textures and Atlases are kept; otherwise each loaded texture
                // is destroyed.
                if (!Cache && Atlases != null)
                {
                    foreach (var tuple in Atlases)
                    {
                        if (tuple != null) Destroy(tuple.Item2);
                    }

                    Atlases = null;
                }

                xmlProvider = null;

                IsRunning = false;
            }
        }

        protected override void OnDestroy()
        {
            Stop();

            base.OnDestroy();
        }
    }
}

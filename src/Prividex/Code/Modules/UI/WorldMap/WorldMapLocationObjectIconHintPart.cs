/*
 * Fills one hint row from an XML element and loads its image asynchronously through the texture
 * factory. When destroyed, it hands that texture back. A pointer press raises OnTrigger for
 * whoever subscribed.
 */
using System;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.WorldMap {
    public class WorldMapLocationObjectIconHintPart : MonoBehaviour, IPointerDownHandler, IEventSystemHandler {
        [SerializeField]
        private RawImage image;

        [SerializeField]
        private TextMeshProUGUI title;

        [SerializeField]
        private TextMeshProUGUI description;

        [SerializeField]
        private GameObject portalGoIndicator;

        /// <summary>
        /// The hint subscribes only for portal rows. Otherwise this stays null and presses do
        /// nothing.
        /// </summary>
        internal Action OnTrigger;

        private bool isDestroyed;

        private ITexturesFactory texturesFactory;

        public void Run(XElement hintPartData, ITexturesFactory texturesFactory, string imagesUrl) {
            this.texturesFactory = texturesFactory;

            this.portalGoIndicator.SetActive(ApplicationConfig.IsTouchMode && hintPartData.Name == "portal");

            // A missing name or lvl adds an empty string. For example, only lvl 5 gives " 5".
            this.title.text       = hintPartData.Element("name")?.Value + " " + hintPartData.Attribute("lvl")?.Value;
            this.description.text = hintPartData.Element("desc")?.Value ?? "";

            // The callback can arrive after this object is destroyed, and HandleTexture checks for
            // that.
            texturesFactory.GetRemoteTextureAsync(imagesUrl + hintPartData.Attribute("url")?.Value, this.HandleTexture);
        }

        private void HandleTexture(Texture2D texture) {
            if (this.isDestroyed) {
                return;
            }

            this.image.texture = texture;
            this.image.SetNativeSize();
        }

        private void OnDestroy() {
            // Returns the loaded texture to the factory that produced it. texturesFactory is still
            // null if Run never ran.
            if (this.image != null && this.image.texture != null) {
                this.texturesFactory?.ReturnTextureToFactory((Texture2D) this.image.texture);
                this.image.texture = null;
            }

            this.isDestroyed = true;
        }

        public void OnPointerDown(PointerEventData eventData) {
            this.OnTrigger?.Invoke();
        }
    }
}

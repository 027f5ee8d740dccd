/*
 * Fetches rating XML from the main host, deserializes it into RatingXmlStructures types and passes
 * the result to a callback; it also loads remote textures from the statics host into Images.
 * Services are resolved in Awake, so the load methods need Awake to have run first.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Xml;
using UnityEngine;
using UnityEngine.UI;
using com.rensavik.Unity.Converged;

namespace ZenbeRix.Rating.Scripts
{
    public class RatingMainDataProvider : ConvergedMonoBehaviour
    {
        private IMainHostNameProvider mainProvider;
        private IStaticsHostUrlProvider _staticsProvider;
        private XmlDataProvider xmlProvider;
        private ITexturesFactory texturesFactory;

        protected override void Awake()
        {
            base.Awake();

            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            _staticsProvider = Convergence.Ask<IStaticsHostUrlProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
            texturesFactory = Convergence.Ask<ITexturesFactory>();
        }

        /// <summary>
        /// The handler runs only after a successful fetch; errors go to HandleError and the handler
        /// is not called.
        /// </summary>
        internal void LoadRatings(Action<RatingXmlStructures.RatingDataRoot> handler)
        {
            xmlProvider.FetchAsync(
                mainProvider.GetMainHostUrl() + "xml/ratingsxml.php?t=ratings&unity",
                xDocument =>
                {
                    var ratingDataRoot = (RatingXmlStructures.RatingDataRoot)new XmlSerializer(typeof(RatingXmlStructures.RatingDataRoot)).Deserialize(xDocument.CreateReader());
                    handler(ratingDataRoot);
                },
                HandleError,
                false
            );
        }

        internal void LoadRatingItems(int id, bool isLast, Action<RatingXmlStructures.RatingItemsDataRoot> handler)
        {
            xmlProvider.FetchAsync(
                mainProvider.GetMainHostUrl() + "xml/ratingsxml.php?t=ratings&unity&id=" + id + (isLast ? "&last" : ""),
                xDocument =>
                {
                    var ratingItemsDataRoot = (RatingXmlStructures.RatingItemsDataRoot)new XmlSerializer(typeof(RatingXmlStructures.RatingItemsDataRoot)).Deserialize(xDocument.CreateReader());
                    handler(ratingItemsDataRoot);
                },
                HandleError,
                false
            );
        }

        /// <summary>
        /// If the Image is destroyed before the texture arrives, Unity's null check skips it.
        /// Otherwise the sprite is centered, uses one pixel per unit and takes its native size.
        /// </summary>
        internal void LoadTextureData(string path, Image icon)
        {
            texturesFactory.GetRemoteTextureAsync(_staticsProvider.GetStaticsHostUrl() + path, texture =>
            {
                if (icon == null)
                    return;

                icon.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1.0f);
                icon.SetNativeSize();
                icon.enabled = true;
            });
        }

        private void HandleError(string error)
        {
            Debug.LogError("Questlog: XML document " + " failed to load, sorry. " + error);
        }
    }
}

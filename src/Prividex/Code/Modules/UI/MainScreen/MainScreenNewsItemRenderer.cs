/*
 * Fills one news entry's text fields from an XML element and shows its remote image as a sprite.
 * SetData first calls Run, which fetches the localization and texture services once and keeps the
 * localized link template. It then sets the text and requests the image, with HandleTexture as the
 * callback. The isDestroyed and isTextureLoaded flags let the callback and OnDestroy agree on who
 * disposes the texture.
 */
using System;
using System.Xml.Linq;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.MainScreen
{
    internal class MainScreenNewsItemRenderer : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI dateTextField;

        [SerializeField]
        private TextMeshProUGUI titleTextField;

        [SerializeField]
        private TextMeshProUGUI descriptionTextField;

        [SerializeField]
        private TextMeshProUGUI linkTextField;

        [SerializeField]
        private Image image;

        private string linkFormat;
        private bool isRunning;
        private ITexturesFactory texturesFactory;
        private bool isDestroyed;
        private bool isTextureLoaded;

        private void Run()
        {
            // Later SetData calls skip this, so the template is read only from the design-time
            // link text, before SetData overwrites it.
            if (isRunning)
            {
                return;
            }

            linkFormat = MainConvergence.Ask<ILocalizationService>().InternalLocalizeText(linkTextField.text);
            texturesFactory = MainConvergence.Ask<ITexturesFactory>();
            isRunning = true;
        }

        internal void SetData(XElement data)
        {
            Run();
            string link = data.Element("link")?.Value;
            var urlImg = data.Element("url_img")?.Value;
            dateTextField.text = DateTime.Parse(data.Element("pubDate")?.Value ?? String.Empty).ToShortDateString();
            titleTextField.text = HtmlToTextMeshProTagsConverter.Convert(data.Element("title")?.Value);
            descriptionTextField.text = HtmlToTextMeshProTagsConverter.Convert(data.Element("description")?.Value);
            // For example, template "More: %LINK%" with link "x" gives "More: x"; a blank link
            // clears the field.
            linkTextField.text = !string.IsNullOrWhiteSpace(link) ? linkFormat.Replace("%LINK%", link) : null;
            texturesFactory.GetRemoteTextureAsync(urlImg, HandleTexture);
        }

        private void HandleTexture(Texture2D texture2D)
        {
            // If the image arrives after OnDestroy, the texture goes back to the factory instead
            // of being shown.
            if (isDestroyed)
            {
                texturesFactory.ReturnTextureToFactory(texture2D);
                return;
            }

            isTextureLoaded = true;
            // The sprite covers the whole texture, is pivoted at its centre and uses one pixel per
            // unit.
            image.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f), 1f);
        }

        private void OnDestroy()
        {
            isDestroyed = true;

            // The sprite's texture is destroyed only when this component built it.
            if (isTextureLoaded)
            {
                Destroy(image.sprite.texture);
            }
        }
    }
}

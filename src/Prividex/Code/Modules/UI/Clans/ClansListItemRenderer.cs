/*
 * Fills one clan bar from a clan XML element. Run reads race, id, name, owner and member counts,
 * builds the member and leader texts from localized templates, shows the url button only when a
 * url exists, and turns button clicks into events that the list subscribes to. When a graphics
 * path is given, it requests a remote texture. HandleTextureReady installs a downscaled texture,
 * and OnDestroy aborts the request and destroys the installed texture.
 */
using System;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.OpenUrlWorkaround;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Toggle = UnityEngine.UI.Toggle;

namespace Prividex.Code.Modules.UI.Clans
{
    internal class ClansListItemRenderer : MonoBehaviour
    {
        #region Serialized fields

        [SerializeField]
        AbstractConvergence convergence;

        [SerializeField]
        RawImage clanImage;
        [SerializeField]
        TextMeshProUGUI clanTitleField;
        [SerializeField]
        TextMeshProUGUI membersCountField;
        [SerializeField]
        TextMeshProUGUI clanLeaderField;
        [SerializeField]
        GameObject urlButtonRoot;
        [SerializeField]
        GameObject urlButtonWorkaroundGameObject;
        [SerializeField]
        Button mailButton;
        [SerializeField]
        Button clanInfoButton;

        #endregion

        #region Props

        internal Races Race { get; private set; }
        internal string Title { get; private set; }
        internal string ClanOwnerNick { get; private set; }
        internal string ClanId { get; private set; }
        internal event Action OnMailButtonTrigger;
        internal event Action OnClanInfoButtonTrigger;
        /// <summary>
        /// Uses Unity's overloaded bool checks, so a destroyed bar reports false instead of
        /// throwing. Only the bar's own active flag counts, not its parents'.
        /// </summary>
        internal bool IsActive => this && gameObject && gameObject.activeSelf;
        /// <summary>
        /// Looked up with GetComponent on every access.
        /// </summary>
        internal IOpenUrlButtonWorkaround OpenUrlButtonWorkaround => urlButtonWorkaroundGameObject.GetComponent<IOpenUrlButtonWorkaround>();

        #endregion

        #region Fields

        ITexturesFactory texturesFactory;
        int textureRequestId;

        #endregion

        #region External methods

        internal void Run(XElement clanData)
        {
            // A missing or non-numeric race leaves raceInt at 0, and that value is cast to Races
            // without a check.
            Int32.TryParse(clanData.Attribute("race")?.Value, out int raceInt);
            Race = (Races)raceInt;
            
            ClanId = clanData.Attribute("id")?.Value;
            Title = clanData.Element("name")?.Value;

            // The image stays hidden until a texture arrives. Without a graphics path no request
            // is made and texturesFactory stays null.
            clanImage.enabled = false;
            string graphicsPath = clanData.Attribute("graphics")?.Value;
            
            if (!String.IsNullOrWhiteSpace(graphicsPath))
            {
                texturesFactory = convergence.Ask<ITexturesFactory>();
                textureRequestId = texturesFactory.GetRemoteTextureAsync(convergence.Ask<IStaticsHostUrlProvider>().GetStaticsHostUrl() + graphicsPath, HandleTextureReady);
            }
            
            clanTitleField.text = Title;
            var localizationService = convergence.Ask<ILocalizationService>();
            // The field's current text is the template: it is localized, then %CURRENT% and %MAX%
            // are filled. For example, members 12 and max 30 in a "%CURRENT%/%MAX%" template give
            // "12/30".
            membersCountField.text = localizationService.LocalizeText(membersCountField.text)
                                                        .Replace("%CURRENT%", clanData.Attribute("members_count")?.Value)
                                                        .Replace("%MAX%", clanData.Attribute("max_count")?.Value);
            var ownerXElement = clanData.Element("owner");
            ClanOwnerNick = ownerXElement?.Value;
            clanLeaderField.text = localizationService.LocalizeText(clanLeaderField.text)
                                                      .Replace("%NICK%", ClanOwnerNick)
                                                      .Replace("%LEVEL%", ownerXElement?.Attribute("level")?.Value);
            urlButtonRoot.SetActive(!String.IsNullOrWhiteSpace(clanData.Attribute("url")?.Value));
            
            // The list subscribes to these events after Run returns, and the null-conditional
            // invoke makes a click without subscribers do nothing.
            mailButton.onClick.AddListener(() =>
                                           {
                                               OnMailButtonTrigger?.Invoke();
                                           });
            clanInfoButton.onClick.AddListener(() =>
                                               {
                                                   OnClanInfoButtonTrigger?.Invoke();
                                               });
        }

        #endregion

        #region Asynchronous responses

        void HandleTextureReady(Texture2D texture2D)
        {
            var size = clanImage.rectTransform.rect.size;
            // The texture is scaled to the image's on-screen rect size, rounded to whole pixels.
            // The result is assigned to the image, and the source is handed back to the factory.
            clanImage.texture = TextureScaling.HighQualityDownscale(texture2D, Vector2Int.RoundToInt(size), false, 0.55f);
            clanImage.enabled = true;
            texturesFactory.ReturnTextureToFactory(texture2D);
        }

        #endregion

        #region External utility methods

        internal void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        #endregion

        #region Unity events

        void OnDestroy()
        {
            // Null-conditional, because the factory is only resolved when a graphics path existed.
            texturesFactory?.AbortGetTexture(textureRequestId);
            
            if (clanImage != null && clanImage.texture != null)
            {
                // Destroys the texture that HandleTextureReady installed. The source texture was
                // already returned to the factory.
                Destroy(clanImage.texture);
            }
        }

        #endregion
    }
}

/*
 * One selectable discount entry in a toggle group, showing the discount's title, image and
 * description. Setup binds the toggle, title and model and starts loading the image from a URL.
 * The description's %1 is filled once both Setup and localization have happened, whichever comes
 * last.
 */
using System;
using System.Globalization;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Shop.Instance;
using com.rensavik.Unity.Convergence.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Shop.ShopDiscountChoice {
    internal class ShopDiscountEntryCompound : MonoBehaviour, ILocalizationDoneResponder {
        [SerializeField] private AbstractConvergence convergence;
        [SerializeField] private Toggle toggle;
        [SerializeField] private RawImage image;
        [SerializeField] private TextMeshProUGUI titleField;
        [SerializeField] private TextMeshProUGUI descriptionField;
        /// <summary>
        /// Read by the caller to find which discount the user picked.
        /// </summary>
        internal bool IsSelected => toggle.isOn;
        internal ShopDiscountModel DiscountModel { get; private set; }
        /// <summary>
        /// Set by OnLocalizationDone; until then the description still holds its unlocalized
        /// template, so substitution waits.
        /// </summary>
        private bool isLocalizationDone;

        private void Awake() {
            convergence.Register(this);
        }

        private void OnDestroy() {
            convergence?.Unregister(this);
        }

        internal void Setup(ShopInstanceModel shopModel, ShopDiscountModel discountModel, ToggleGroup toggleGroup, bool shoulBeSelected) {
            toggle.group = toggleGroup;
            // Setting the state without notifying keeps toggle listeners from firing during setup.
            toggle.SetIsOnWithoutNotify(shoulBeSelected);
            titleField.text = discountModel.Title;
            DiscountModel = discountModel;
            if (isLocalizationDone)
                UpdateDescription();
            // The URL is the main host URL, then the shop's discount images path, then the image
            // name, joined without separators.
            string url = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + shopModel.DiscountImagesPath + discountModel.ImageName;
            // The texture is assigned in the callback whenever loading finishes.
            convergence.Ask<ITexturesFactory>().GetRemoteTextureAsync(url, texture => {
                image.texture = texture;
            });
        }

        private void UpdateDescription() {
            switch (DiscountModel.Type) {
                case ShopDiscountModel.ShopDiscountTypes.Absolute:
                    // The invariant culture keeps a dot decimal separator, so 5.5 renders as
                    // "5.5".
                    descriptionField.text = descriptionField.text.Replace("%1", DiscountModel.Value.ToString(CultureInfo.InvariantCulture));
                    break;
                case ShopDiscountModel.ShopDiscountTypes.Percent:
                    // The percent value is formatted with the current culture and followed by a
                    // percent sign, such as "15%".
                    descriptionField.text = descriptionField.text.Replace("%1", DiscountModel.Value + "%");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        public void OnLocalizationDone() {
            isLocalizationDone = true;
            // Localization may finish before Setup, in which case DiscountModel is still null and
            // Setup does the substitution instead.
            if (DiscountModel != null)
                UpdateDescription();
        }
    }
}

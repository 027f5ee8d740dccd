/*
 * Displays one rune entry of an item. SetModel binds an IItemRuneModel, draws its front and back
 * textures, label, expiration time and button visibility, and subscribes to the model's
 * texture-change events so the images refresh when textures arrive later. Clicking the button
 * raises OnTrigger with the currently bound model. Disabling the object drops the texture
 * subscriptions, so texture updates resume only after SetModel is called again.
 */
using System;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo
{
    internal class ItemInfoRuneView : MonoBehaviour
    {
        [SerializeField] private RawImage frontImage;
        [SerializeField] private RawImage backImage;
        [SerializeField] private TextMeshProUGUI label;
        [SerializeField] private TextMeshProUGUI expiration;
        [SerializeField] private GameObject expirationRoot;
        [SerializeField] private GameObject buttonRoot;
        [SerializeField] private Button button;

        /// <summary>
        /// Set by SetModel and kept after OnDisable, so a click after re-enabling still reports the
        /// last bound model.
        /// </summary>
        private IItemRuneModel model;

        public event Action<IItemRuneModel> OnTrigger;

        private void Awake()
        {
            // The listener is added once and reads model when the click happens, so it always
            // reports the latest bound model, or null if SetModel was never called.
            button.onClick.AddListener(() => { OnTrigger?.Invoke(model); });
        }

        private void OnDisable()
        {
            // Only the texture events are dropped; model itself is not cleared.
            UnsubscribeFromModel();
        }

        internal void SetModel(IItemRuneModel runeModel)
        {
            // Detaching from the previous model first keeps its texture events from repainting
            // this view after it shows another rune.
            UnsubscribeFromModel();

            model = runeModel;

            // The argument must be non-null, since every update dereferences model. Images are
            // drawn before subscribing, so the view is complete even if no change event ever
            // fires.
            UpdateBackImage();
            UpdateFrontImage();
            UpdateLabel();
            UpdateExpiration();
            UpdateButton();

            model.OnFrontTextureChange += UpdateFrontImage;
            model.OnBackTextureChange += UpdateBackImage;
        }

        private void UnsubscribeFromModel()
        {
            if (model != null)
            {
                model.OnFrontTextureChange -= UpdateFrontImage;
                model.OnBackTextureChange -= UpdateBackImage;
            }
        }

        private void UpdateButton()
        {
            // A zero ArticuleId hides the button root; any other value shows it.
            buttonRoot.SetActive(model.ArticuleId != 0);
        }

        private void UpdateBackImage()
        {
            // A null texture hides the RawImage instead of drawing it empty.
            if (model.BackTexture != null)
            {
                backImage.texture = model.BackTexture;
                backImage.enabled = true;
            }
            else
            {
                backImage.enabled = false;
            }
        }

        private void UpdateFrontImage()
        {
            if (model.FrontTexture != null)
            {
                frontImage.texture = model.FrontTexture;

                frontImage.enabled = true;
            }
            else
            {
                frontImage.enabled = false;
            }
        }

        private void UpdateLabel()
        {
            label.text = model.LabelText;
        }

        private void UpdateExpiration()
        {
            // ExpiresIn is in seconds: 90 becomes a TimeSpan of 1 minute 30 seconds for the
            // localization service. Zero or less hides the expiration row.
            if (model.ExpiresIn > 0)
            {
                expirationRoot.SetActive(true);

                var span = TimeSpan.FromSeconds(model.ExpiresIn);

                expiration.text = MainConvergence.Ask<Localization.LocalizationService.Abstractions.ILocalizationService>()
                    .LocalizeTimeSpanToTwoComponentsAbbreviated(span);
            }
            else
            {
                expirationRoot.SetActive(false);
            }
        }
    }
}

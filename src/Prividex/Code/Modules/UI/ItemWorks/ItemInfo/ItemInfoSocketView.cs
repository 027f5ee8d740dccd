/*
 * Displays one socket of an item: SetModel binds an IItemSocketModel, draws its textures, label,
 * expiration and button, then listens for texture changes. Unlike the rune view, it stays
 * subscribed while disabled and unsubscribes only in OnDestroy. An isDestroyed flag makes late
 * texture events a no-op. The button raises OnTrigger without arguments, so a listener must know
 * which socket it subscribed to.
 */
using System;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo
{
    internal class ItemInfoSocketView : MonoBehaviour
    {
        [SerializeField] private RawImage frontImage;
        [SerializeField] private RawImage backImage;
        [SerializeField] private TextMeshProUGUI label;
        [SerializeField] private TextMeshProUGUI expiration;
        [SerializeField] private GameObject expirationRoot;
        [SerializeField] private GameObject buttonRoot;
        [SerializeField] private Button button;

        private IItemSocketModel model;
        /// <summary>
        /// Set in OnDestroy. Update methods check it together with Unity's null test on their field
        /// and return at once after destruction.
        /// </summary>
        private bool isDestroyed;

        internal event Action OnTrigger;

        private void Awake()
        {
            // Added once in Awake. The event carries no model, unlike the rune view's trigger.
            button.onClick.AddListener(() => { OnTrigger?.Invoke(); });
        }

        /// <summary>
        /// The flag is set before unsubscribing, so a change event arriving during teardown is
        /// already ignored.
        /// </summary>
        private void OnDestroy()
        {
            isDestroyed = true;

            if (model != null)
            {
                UnsubscribeFromModel();
            }
        }

        /// <summary>
        /// Assumes model is non-null; both callers check this first.
        /// </summary>
        private void UnsubscribeFromModel()
        {
            model.OnFrontTextureChange -= UpdateFrontImage;
            model.OnBackTextureChange -= UpdateBackImage;
        }

        internal void SetModel(IItemSocketModel socketModel)
        {
            if (model != null)
            {
                UnsubscribeFromModel();
            }

            // socketSocketModel must be non-null: the updates and subscriptions below dereference
            // it. Drawing before subscribing leaves the view complete even if no event ever fires.
            model = socketModel;

            UpdateBackImage();
            UpdateFrontImage();
            UpdateLabel();
            UpdateExpiration();
            UpdateButton();

            model.OnFrontTextureChange += UpdateFrontImage;
            model.OnBackTextureChange += UpdateBackImage;
        }

        private void UpdateButton()
        {
            // A nonzero IncArtId shows the button root.
            buttonRoot.SetActive(model.IncArtId != 0);
        }

        private void UpdateBackImage()
        {
            if (isDestroyed || backImage == null) return;
            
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
            if (isDestroyed || frontImage == null) return;
            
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
            if (isDestroyed || label == null) return;
            
            // The label turns bold exactly when the button is shown: an IncArtId of 0 gives
            // Normal, any other value gives Bold.
            label.fontStyle = model.IncArtId == 0 ? FontStyles.Normal : FontStyles.Bold;

            label.text = model.LabelText;
        }

        private void UpdateExpiration()
        {
            if (isDestroyed || expiration == null) return;
            
            // Seconds to TimeSpan: 3600 becomes one hour before localization. Zero or less hides
            // the expiration row.
            if (model.ExpiresIn > 0)
            {
                var span = TimeSpan.FromSeconds(model.ExpiresIn);

                expirationRoot.SetActive(true);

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

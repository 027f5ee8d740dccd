/*
 * Shows one socket in the hint with back and front images and a label from an IItemSocketModel,
 * and keeps the images in step with the model's texture-change events. Texture loads finish
 * asynchronously, so an event can arrive after this object is destroyed. The isDestroyed flag and
 * the null checks turn every update into a no-op in that case, and OnDestroy also removes the
 * handlers. SetModel switches to a new model after detaching from the old one.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemHints
{
    internal class ItemHintSocketView : MonoBehaviour
    {
        [SerializeField] private RawImage frontImage;
        [SerializeField] private RawImage backImage;
        [SerializeField] private TextMeshProUGUI label;

        private IItemSocketModel model;

        /// <summary>
        /// Set in OnDestroy before unsubscribing, so any handler that still fires sees it and
        /// returns.
        /// </summary>
        private bool isDestroyed;

        private void OnDestroy()
        {
            isDestroyed = true;
            if (model != null)
            {
                UnsubscribeFromModel();
            }
        }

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
            model = socketModel;
            UpdateBackImage();
            UpdateFrontImage();
            UpdateLabel();

            model.OnFrontTextureChange += UpdateFrontImage;
            model.OnBackTextureChange += UpdateBackImage;
        }
        
        private void UpdateBackImage()
        {
            // This null check uses Unity's overloaded equality, which also treats a destroyed
            // RawImage as null.
            if(isDestroyed || backImage == null)
            {
                return;
            }

            // A missing texture disables the image, so a reused socket view never keeps the
            // previous socket's picture.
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
            if (isDestroyed || frontImage == null)
            {
                return;
            }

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

        /// <summary>
        /// The label is written only from SetModel and is not tied to any model event, so a later
        /// change to LabelText does not show until SetModel runs again.
        /// </summary>
        private void UpdateLabel()
        {
            if (isDestroyed || label == null)
            {
                return;
            }

            label.text = model.LabelText;
        }
    }
}

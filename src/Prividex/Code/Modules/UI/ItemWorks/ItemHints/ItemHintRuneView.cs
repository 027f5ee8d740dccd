/*
 * Shows one rune in the hint with a back image, a front image and a text label taken from an
 * IItemRuneModel. SetModel draws the current state at once and then listens to the model's
 * texture-change events, so images that finish loading later appear without another call. Only one
 * model is followed at a time; setting a new one first detaches the handlers from the previous
 * model.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemHints
{
    internal class ItemHintRuneView : MonoBehaviour
    {
        [SerializeField] private RawImage frontImage;
        [SerializeField] private RawImage backImage;
        [SerializeField] private TextMeshProUGUI label;

        private IItemRuneModel model;

        internal void SetModel(IItemRuneModel runeModel)
        {
            // Unsubscribing first stops a previously shown rune from repainting these images when
            // its own textures change.
            if (model != null)
            {
                model.OnFrontTextureChange -= UpdateFrontImage;
                model.OnBackTextureChange -= UpdateBackImage;
            }

            model = runeModel;
            UpdateBackImage();
            UpdateFrontImage();
            UpdateLabel();

            // Handlers are attached after the first draw. A texture that arrived earlier has
            // already been picked up by the Update calls above.
            model.OnFrontTextureChange += UpdateFrontImage;
            model.OnBackTextureChange += UpdateBackImage;
        }
        
        private void UpdateBackImage()
        {
            // An image with no texture is disabled instead of keeping its old texture, so a view
            // reused for a new rune never shows the previous picture.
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
    }
}

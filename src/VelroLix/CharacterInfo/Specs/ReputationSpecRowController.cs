/*
 * Fills one reputation row from an Item, showing its caption and Value. Captions longer than 61
 * characters are cut to 58 plus "...", so a 70-character caption shows only its first 58
 * characters. Only cut captions show the full text as a hint on hover. Deinitialize closes any
 * hint and clears the item before the row is pooled.
 */
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Convergence.Abstractions;
using TMPro;
using UnityEngine;
using Prividex.Code.Common.Interfaces.UI.Hints;

namespace VelroLix.CharacterInfo.Specs
{
    internal class ReputationSpecRowController : ConvergedMonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _captionText;

        [SerializeField]
        private TextMeshProUGUI _valueText;

        private ISimpleHintManager _hintsManager;
        private const int _maxCharsInCaption = 61;
        private Item _item;

        internal void SetModel(Item item)
        {
            Run();
            _item = item;
            _captionText.text = item.Text.Length > _maxCharsInCaption
                ? item.Text.Substring(0, _maxCharsInCaption - 3) + "..."
                : item.Text;

            _valueText.text = item.Value.ToString();

            _hintsManager = Convergence.Ask<ISimpleHintManager>();
        }


        public void onMouseEnter()
        {
            if (_item != null && _item.Text.Length > _maxCharsInCaption)
            {
                _hintsManager?.ShowHint(_item.Text);
            }
        }

        public void onMouseExit()
        {
            if (_item != null && _item.Text.Length > _maxCharsInCaption)
            {
                _hintsManager?.CloseHint();
            }
        }

        public void Deinitialize()
        {
            _hintsManager?.CloseHint();
            _hintsManager = null;
            _item = null;
        }
    }
}

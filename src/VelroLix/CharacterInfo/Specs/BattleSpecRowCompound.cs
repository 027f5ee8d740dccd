/*
 * Fills one battle-spec row from an Item. The caption is cut to at most 27 characters, and the
 * numeric columns show Pers, Equip, Bonus, Power and Total. The hover handlers show the full
 * caption as a hint only when it was cut. Deinitialize closes any hint and drops the item before
 * the row returns to the pool.
 */
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Convergence.Abstractions;
using TMPro;
using UnityEngine;
using Prividex.Code.Common.Interfaces.UI.Hints;

namespace VelroLix.CharacterInfo.Specs
{
    internal class BattleSpecRowCompound : ConvergedMonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _captionText;

        [SerializeField]
        private TextMeshProUGUI _persText;

        [SerializeField]
        private TextMeshProUGUI _equipText;

        [SerializeField]
        private TextMeshProUGUI _bonusText;

        [SerializeField]
        private TextMeshProUGUI _enhancementText;

        [SerializeField]
        private TextMeshProUGUI _totalText;

        private ISimpleHintManager _hintsManager;
        private const int _maxCharsInCaption = 27;
        private Item _item;

        internal void SetModel(Item item)
        {
            Run();
            _item = item;
            // A 30-character caption becomes its first 24 characters plus "...", 27 in total; a
            // caption of exactly 27 is shown whole and gets no hint.
            _captionText.text = item.Text.Length > _maxCharsInCaption
                ? item.Text.Substring(0, _maxCharsInCaption - 3) + "..."
                : item.Text;

            _persText.text = item.Pers.ToString();
            _equipText.text = item.Equip.ToString();
            _bonusText.text = item.Bonus.ToString();
            _enhancementText.text = item.Power.ToString();
            _totalText.text = item.Total.ToString();

            // If no hint manager is registered, the hover handlers' null-conditional calls do
            // nothing.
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

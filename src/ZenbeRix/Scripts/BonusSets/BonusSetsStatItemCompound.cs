/*
 * Fills one stat row: even indexes use the active colour and odd ones the inactive colour, giving
 * stripes, and the title gets a trailing colon.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Scripts.BonusSets
{
    public class BonusSetsStatItemCompound : MonoBehaviour
    {
        [SerializeField] private Image _bg;
        [SerializeField] private Color _bgActiveColor;
        [SerializeField] private Color _bgInactiveColor;
        [SerializeField] private TextMeshProUGUI keyText;
        [SerializeField] private TextMeshProUGUI valueText;

        public void UpdateView(int index, IItemStatData stat)
        {
            _bg.color = index % 2 == 0 ? _bgActiveColor : _bgInactiveColor;
            keyText.text = stat.Title + ":";
            valueText.text = stat.Value;
        }
    }
}

/*
 * Pairs an item reference with a count label for the inspector; CountValue reads and writes the
 * label's text directly, so the count exists only as that string.
 */
using UnityEngine;

namespace ZenbeRix.Common.Scripts
{
    public class CustomArticuleMoneyGroup : MonoBehaviour
    {
        [SerializeField] private Prividex.Code.Common.Abstractions.UI.ItemWorks.Item.AbstractItem _item;
        [SerializeField] private TMPro.TextMeshProUGUI _count;

        public Prividex.Code.Common.Abstractions.UI.ItemWorks.Item.AbstractItem Item => _item;
        public string CountValue { get { return _count.text; } set { _count.text = value; } }
    }
}

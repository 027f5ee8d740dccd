/*
 * Holds the tab's serialized name text field and exposes it read-only through NameField.
 */
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Shop.Tabs
{
    internal class ShopTabBindings : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI nameField;

        internal TextMeshProUGUI NameField => nameField;
    }
}

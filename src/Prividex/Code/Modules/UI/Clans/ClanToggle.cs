/*
 * Exposes a prefab's toggle and its TextMeshPro label, assigned in the inspector, as read-only
 * properties for code that configures the toggle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Clans
{
    internal class ClanToggle : MonoBehaviour
    {
        #region Serialized fields

        [SerializeField] Toggle toggle;
        [SerializeField] TextMeshProUGUI labelField;

        #endregion

        #region Props

        internal Toggle ToggleItself => toggle;
        internal TextMeshProUGUI LabelField => labelField;

        #endregion
    }
}

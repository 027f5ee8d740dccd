/*
 * Exposes the nameplate's text field read-only so other components can set the shown name.
 */
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Frame.LocationNameplate
{
    public partial class LocationNameplateBindings : MonoBehaviour
    {
        public TextMeshProUGUI LocationNameTextField => locationNameTextField;
    }
}

using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Frame.LocationNameplate
{
    /// <summary>
    /// The serialized half of the bindings: the text that shows the location's name.
    /// </summary>
    public partial class LocationNameplateBindings
    {
        [SerializeField] private TextMeshProUGUI locationNameTextField;
    }
}

using UnityEngine;

namespace Prividex.Code.Modules.UI.Frame.LocationNameplate
{
    /// <summary>
    /// The fields half of the view: the value asset the current location's name is published to, and the
    /// bindings found beside the view.
    /// </summary>
    public partial class LocationNameplateView
    {
        [SerializeField] private StringReactiveStatefulValue nameReactiveValue;

        private LocationNameplateBindings bindings;
    }
}

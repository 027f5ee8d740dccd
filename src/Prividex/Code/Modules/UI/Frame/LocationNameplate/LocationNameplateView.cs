/*
 * On Awake it gets the sibling bindings component before subscribing, so each emitted name string
 * can be written into the nameplate text.
 */
using UniRx;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Frame.LocationNameplate
{
    public partial class LocationNameplateView : MonoBehaviour
    {
        private void Awake()
        {
            bindings = GetComponent<LocationNameplateBindings>();
            nameReactiveValue.ReactiveValue.Subscribe(Handler);
        }

        private void Handler(string value) => bindings.LocationNameTextField.text = value;
    }
}

/*
 * Exposes the serialized TextMeshPro label, assigned in the Inspector, through a read-only
 * property.
 */
namespace Prividex.Code.Common.UI {
    using TMPro;
    using UnityEngine;

    public class ToggleBindings : MonoBehaviour {
        [SerializeField]
        private TextMeshProUGUI label;

		public TextMeshProUGUI Label { 
            get { return this.label; } 
        }
	}
}

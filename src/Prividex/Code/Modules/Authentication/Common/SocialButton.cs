/*
 * Button set up in the inspector for one social provider, whose clicks are forwarded as OnTrigger;
 * the owning screen reads the provider from Type and toggles it through Interactable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace Prividex.Code.Modules.Authentication.Common {

    public class SocialButton : MonoBehaviour {
        [SerializeField] private SocialTypes type;
        [SerializeField] private Button button;

        public event Action OnTrigger;

        public SocialTypes Type => type;

        /// <summary>
        /// The listener is added in Start, so clicks before Start do not raise OnTrigger.
        /// </summary>
        private void Start() {
            button.onClick.AddListener(() => {
                OnTrigger?.Invoke();
            });
        }

        public bool Interactable {
            get => button.interactable;
            set => button.interactable = value;
        }
    }
}

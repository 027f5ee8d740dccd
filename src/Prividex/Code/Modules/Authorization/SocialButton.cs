/*
 * Social login button with a serialized provider Type. Its click raises OnTrigger, which the
 * controller turns into an Auth call for that provider. Interactable passes straight through to
 * the Unity button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace Prividex.Code.Modules.Authorization {
    internal class SocialButton : MonoBehaviour {
        [SerializeField] private SocialTypes type;
        internal SocialTypes Type {
            get => type;
        }
        [SerializeField] private Button button;
        internal event Action OnTrigger;
        private void Start() {
            button.onClick.AddListener(() => {
                OnTrigger?.Invoke();
            });
        }
        internal bool Interactable {
            get => button.interactable;
            set => button.interactable = value;
        }
    }
}

/*
 * Login form view. The OK button raises OnSubmit with the raw login and password text, and the
 * controller drives the form through IsProduction, SetCredentials and SetButtonsInteractable.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Prividex.Code.Modules.Authorization {
    internal class DevAuthorizationView : MonoBehaviour {
        [SerializeField] private DevAuthorizationBindings bindings;
        private GameObject panel;
        private IEnumerator tween;
        private bool isOn;
        internal delegate void SubmitDelegate(string login, string password);
        internal event SubmitDelegate OnSubmit;
        internal bool IsProduction {
            set {
                // Production hides the server choice, since the host is then fixed.
                bindings.serverChoiceRoot.SetActive(!value);
            }
        }
        private void Start() {
            bindings.okButton.onClick.AddListener(HandleOkButtonClick);
        }
        private void HandleOkButtonClick() {
            OnSubmit?.Invoke(bindings.loginInput.text, bindings.passwordInput.text);
        }
        internal void SetCredentials(string login, string password, bool remember) {
            bindings.loginInput.text = login;
            bindings.passwordInput.text = password;
            // Sets the toggle without firing its change listeners.
            bindings.rememberMeToggle.SetIsOnWithoutNotify(remember);
        }
        /// <summary>
        /// Turned off while a request is in flight, so neither the OK button nor a social button
        /// can start a second request. Fail turns them back on.
        /// </summary>
        internal void SetButtonsInteractable(bool isInteractable) {
            bindings.okButton.interactable = isInteractable;
            bindings.socialButtons.ForEach(button => button.Interactable = isInteractable);
        }
    }
}

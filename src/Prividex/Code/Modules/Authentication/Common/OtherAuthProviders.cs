/*
 * Links a UI button to a sign-in provider choice set in the inspector, forwarding each click as a
 * parameterless OnTrigger event and exposing the button's interactable state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Authentication.Common
{
    public class OtherAuthProviderButton : MonoBehaviour
    {
        [SerializeField] private OtherAuthProviders provider;
        [SerializeField] private Button button;

        public OtherAuthProviders Provider => provider;
        public event Action OnTrigger;

        private void Start()
        {
            // Clicks are forwarded only once Start has run, and they do nothing while OnTrigger
            // has no subscribers.
            button.onClick.AddListener(() => { OnTrigger?.Invoke(); });
        }

        public bool Interactable
        {
            get => button.interactable;
            set => button.interactable = value;
        }
    }

    public enum OtherAuthProviders
    {
        /// <summary>
        /// This is value zero, so a provider field never assigned in the inspector reads as Unset.
        /// </summary>
        Unset,
        VKontakte,
        Facebook,
        MailRu,
        Odnolkassniki,
        Yandex,
        Google,
        Steam
    }
}

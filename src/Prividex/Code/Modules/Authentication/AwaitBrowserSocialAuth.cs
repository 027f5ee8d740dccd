/*
 * Screen with a cancel button: clicking it raises OnCancelAuth, and HandleUiClose, called when the
 * UI closes, raises OnClose.
 */
using System;
using Prividex.Code.Common.Interfaces.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Authentication
{
    internal class AwaitBrowserSocialAuth : MonoBehaviour, IUiCloseHandler
    {
        [SerializeField] private Button cancelButton;
        
        internal event Action OnCancelAuth;
        internal event Action OnClose;

        private void Start()
        {
            cancelButton.onClick.AddListener(() => OnCancelAuth?.Invoke());
        }

        public void HandleUiClose()
        {
            OnClose?.Invoke();
        }
    }
}

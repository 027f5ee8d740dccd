/*
 * Stores one close callback and runs it when HandleUiClose is called. If no callback has been set,
 * or it was set to null, closing does nothing.
 */
using System;
using Prividex.Code.Common.Interfaces.UI;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ErrorDisplay
{
    internal class ErrorDisplayCloseHandler : MonoBehaviour, IUiCloseHandler
    {
        private Action closeCallback;

        internal void SetCloseCallback(Action closeCallback)
        {
            this.closeCallback = closeCallback;
        }

        public void HandleUiClose()
        {
            closeCallback?.Invoke();
        }
    }
}

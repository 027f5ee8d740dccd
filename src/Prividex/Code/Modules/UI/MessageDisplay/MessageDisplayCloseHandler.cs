/*
 * Forwards a UI close event to whatever callback was last set, and does nothing when none is set.
 */
using System;
using Prividex.Code.Common.Abstractions.UI;
using UnityEngine;

namespace Prividex.Code.Modules.UI.MessageDisplay
{
    /// <summary>
    /// Passes the close event to a callback handler
    /// </summary>
    internal class MessageDisplayCloseHandler : MonoBehaviour, IUiCloseHandler, Prividex.Code.Common.Interfaces.UI.IUiCloseHandler
    {
        private Action closeCallback = null;

        /// <summary>
        /// Replaces any earlier callback; passing null clears it, so later closes do nothing.
        /// </summary>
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

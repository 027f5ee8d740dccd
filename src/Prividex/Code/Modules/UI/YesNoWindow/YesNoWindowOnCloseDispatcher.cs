/*
 * Turns each HandleUiClose call into an OnClose event, which the yes/no controller uses to treat a
 * close without a button press as No.
 */
using System;
using Prividex.Code.Common.Abstractions.UI;
using UnityEngine;

namespace Prividex.Code.Modules.UI.YesNoWindow
{
    public class YesNoWindowOnCloseDispatcher : MonoBehaviour, IUiCloseHandler, Prividex.Code.Common.Interfaces.UI.IUiCloseHandler
    {
        internal event Action OnClose;

        public void HandleUiClose()
        {
            OnClose?.Invoke();
        }
    }
}

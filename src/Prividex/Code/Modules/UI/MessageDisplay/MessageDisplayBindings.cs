/*
 * Gives a message dialog prefab's controller read access to its message text field, button label
 * and close handler, all assigned in the Unity inspector.
 */
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.MessageDisplay
{
    /// <summary>
    /// Ui element settings for the message display
    /// </summary>
    internal class MessageDisplayBindings : AbstractUiConfig
    {
        internal TextMeshProUGUI MessageTextField => messageTextField;
        internal TextMeshProUGUI ButtonLabel => buttonLabel;
        internal MessageDisplayCloseHandler CloseHandler => closeHandler;

        /// <summary>
        /// These stay null unless assigned in the inspector, and the controller uses them without
        /// checks.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI messageTextField = null;
        [SerializeField]
        private TextMeshProUGUI buttonLabel = null;
        [SerializeField]
        private MessageDisplayCloseHandler closeHandler = null;
    }
}

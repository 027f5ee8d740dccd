/*
 * Holds the serialized references of one yes/no dialog prefab: the title, extra message and
 * message text fields, the two buttons with their labels, and the close dispatcher. Each is
 * exposed as a read-only property, so the controller can fill in text and attach listeners on an
 * opened instance.
 */
using Prividex.Code.Common.Abstractions.OpenUrlWorkaround;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.YesNoWindow
{
    public class YesNoWindowBindings : AbstractUiConfig
    {
        [SerializeField] private TextMeshProUGUI titleTextField;
        [SerializeField] private TextMeshProUGUI extraMessageTextField;
        [SerializeField] private TextMeshProUGUI messageTextField;
        [SerializeField] private Button yesButton;
        [SerializeField] private Button noButton;
        [SerializeField] private TextMeshProUGUI yesButtonLabel;
        [SerializeField] private TextMeshProUGUI noButtonLabel;
        /// <summary>
        /// Its OnClose event lets the controller react when the dialog closes without either button
        /// being pressed.
        /// </summary>
        [SerializeField] private YesNoWindowOnCloseDispatcher onCloseDispatcher;
        public Button YesButton => yesButton;
        public Button NoButton => noButton;
        public TextMeshProUGUI TitleTextField => titleTextField;
        public TextMeshProUGUI ExtraMessageTextField => extraMessageTextField;
        public TextMeshProUGUI MessageTextField => messageTextField;
        public TextMeshProUGUI YesButtonLabel => yesButtonLabel;
        public TextMeshProUGUI NoButtonLabel => noButtonLabel;
        public YesNoWindowOnCloseDispatcher OnCloseDispatcher => onCloseDispatcher;
    }
}

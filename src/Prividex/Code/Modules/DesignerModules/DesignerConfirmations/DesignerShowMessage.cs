/*
 * Shows a localized one-button message and passes the button press on to a UnityEvent set in the
 * Inspector. Perform asks the serialized convergence for a localization provider to turn both keys
 * into text. It then asks for a message display and hands it the texts and a callback.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.DesignerModules.DesignerConfirmations
{
    internal class DesignerShowMessage : MonoBehaviour
    {
        [SerializeField] AbstractConvergence mainConvergence;
        [SerializeField] string messageLocalizationKey;
        [SerializeField] string buttonLabelLocalizationKey;
        /// <summary>
        /// The display's callback raises this; the null-conditional call skips it when the field
        /// holds no event.
        /// </summary>
        [SerializeField] UnityEvent okEvent;

        public void Perform()
        {
            var localizationDataProvider = mainConvergence.Ask<IRawLocalizationDataProvider>();
            var messageText = localizationDataProvider.GetLocalizedString(messageLocalizationKey);
            // Both the message text and the button label are resolved here.
            mainConvergence
                .Ask<IMessageDisplay>()
                .ShowMessage(
                    messageText,
                    localizationDataProvider.GetLocalizedString(buttonLabelLocalizationKey),
                    () => { okEvent?.Invoke(); });
        }
    }
}

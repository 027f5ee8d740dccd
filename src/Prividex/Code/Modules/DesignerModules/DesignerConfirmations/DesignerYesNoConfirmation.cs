/*
 * Asks a localized yes/no question and passes the answer on to UnityEvents set in the Inspector.
 * Invoke turns the message and both button labels into text through a localization provider from
 * the serialized convergence. It then hands them to a yes/no window with one callback per answer.
 * Each callback raises its main event and then its follow-up event.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.DesignerModules.DesignerConfirmations
{
    internal class DesignerYesNoConfirmation : MonoBehaviour
    {
        [SerializeField] AbstractConvergence mainConvergence;
        [SerializeField] string messageLocalizationKey;
        [SerializeField] string yesLocalizationKey;
        [SerializeField] string noLocalizationKey;
        [SerializeField] UnityEvent yesEvent;
        [SerializeField] UnityEvent noEvent;
        /// <summary>
        /// The after events run only once the matching main event has returned, so their listeners
        /// see what the main listeners did.
        /// </summary>
        [SerializeField] UnityEvent afterYesEvent;
        [SerializeField] UnityEvent afterNoEvent;

        public void Invoke()
        {
            var localizationDataProvider = mainConvergence.Ask<IRawLocalizationDataProvider>();
            var messageText = localizationDataProvider.GetLocalizedString(messageLocalizationKey);
            var yesText = localizationDataProvider.GetLocalizedString(yesLocalizationKey);
            var noText = localizationDataProvider.GetLocalizedString(noLocalizationKey);
            mainConvergence
                .Ask<IYesNoWindow>()
                .Show(
                    messageText,
                    yesText,
                    noText,
                    () =>
                    {
                        // With the null-conditional call, a missing yesEvent is skipped and
                        // afterYesEvent still fires.
                        yesEvent?.Invoke();
                        afterYesEvent?.Invoke();
                    },
                    () =>
                    {
                        noEvent?.Invoke();
                        afterNoEvent?.Invoke();
                    });
        }
    }
}

/*
 * Runs one step of an authorization sequence by asking the server which agreements are still
 * pending. If none are pending, it reports completion at once; otherwise it opens an agreements UI
 * listing their URLs. Accepting sends an agree request, and on success closes the UI and calls the
 * stored completion callback, while declining quits the application. Services come from the
 * convergence registry, which this component joins in Awake and leaves in OnDestroy. Preloader
 * LoadBegin/LoadEnd calls bracket each server request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions;
using Prividex.Code.Modules.UI.Agreements.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.AgreementsChecker
{
    // ReSharper disable once InconsistentNaming
    internal class AgreementsChecker : MonoBehaviour,
                                       IAuthorizationElement
    {
        [SerializeField] private AbstractConvergence            convergence;
        [SerializeField] private AbstractAgreementsUI           agreementsUIPrefab;

        /// <summary>
        /// Completion callback stored by PerformAuthorization; it is invoked only when no
        /// agreements are pending or the agree request succeeds.
        /// </summary>
        private Action          handleDone;
        /// <summary>
        /// This field and the preloader are cached in PerformAuthorization, and the handlers below
        /// read them, so those handlers depend on that call having run first.
        /// </summary>
        private IUiManager      uiManager;
        private IGlobalPreloader preloader;

        private void Awake()
        {
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            // Null-conditional so teardown does not throw when the serialized field is unassigned.
            convergence?.Unregister(this);
        }

        public void PerformAuthorization(Action handleDone)
        {
            this.handleDone = handleDone;
            uiManager = convergence.Ask<IUiManager>();
            preloader = convergence.Ask<IGlobalPreloader>();

            var xmlLoader    = convergence.Ask<IXmlLoader>();
            var mainHostName = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
            // The path is appended directly, so any separator has to come from the host URL.
            var checkUrl     = mainHostName + "xml/agreement_check.php";
            preloader.LoadBegin();
            xmlLoader.FetchAsync(
                         checkUrl,
                         HandleAgreementData,
                         HandleDataLoadFailure,
                         false);
        }

        private void HandleDataLoadFailure(string error)
        {
            // Ends the preloader started in PerformAuthorization before the error is shown;
            // acknowledging the message quits the application.
            preloader.LoadEnd();
            var localizationProvider = convergence.Ask<IInternalLocalizationProvider>();
            var failLocalizedMessage = localizationProvider.GetLocalizedString(InternalLocalizationKeys.InternetCheckFail);

            convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage(failLocalizedMessage, Application.Quit);

            convergence.Ask<IBugReporter>().SendSilentBugReport("Agreements check failed.", "Agreements check failed.");
        }

        private void HandleAgreementData(System.Xml.Linq.XDocument xDocument)
        {
            preloader.LoadEnd();
            var errorMessage = xDocument?.Root?.Attribute("error")
                                        ?.Value;

            // A missing, blank or "0" error attribute means success; any other value is shown
            // as-is and handleDone is never called, leaving authorization pending.
            if (!string.IsNullOrWhiteSpace(errorMessage) && errorMessage != "0")
            {
                convergence.Ask<IMessageDisplay>()
                           .ShowMessage(errorMessage);

                return;
            }

            // A null document or root becomes an empty list, which counts as nothing to agree to.
            var elements =
                xDocument?.Root
                        ?.Elements("agreement")
                        .ToList()
                ?? new List<System.Xml.Linq.XElement>();

            if (!elements.Any())
            {
                handleDone?.Invoke();

                return;
            }

            var urls = new List<string>();

            // Elements without a non-blank url attribute are skipped, so the UI can receive fewer
            // URLs than agreement elements, or none.
            foreach (var element in elements)
            {
                var url = element.Attribute("url")
                                ?.Value;

                if (!string.IsNullOrWhiteSpace(url))
                    urls.Add(url);
            }

            var uiInstance = uiManager.OpenUiByPrefab(agreementsUIPrefab);

            uiInstance.ShowAgreements(urls, HandleAgree, HandleDecline);
        }

        private void HandleAgree()
        {
            var xmlLoader    = convergence.Ask<IXmlLoader>();
            var mainHostName = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
            var agreeUrl     = mainHostName + "xml/agreement_check.php?mode=agree";

            // The preloader is started again and ended in either callback below.
            preloader.LoadBegin();
            xmlLoader.FetchAsync(
                agreeUrl,
                xDocument =>
                {
                    preloader.LoadEnd();

                    var errorMessage = xDocument?.Root?.Attribute("error")
                                                  ?.Value;

                    // Same success rule as the check response: missing, blank or "0" passes.
                    if (string.IsNullOrWhiteSpace(errorMessage) || errorMessage == "0")
                    {
                        uiManager.CloseUiInstancesByType(Uis.Agreements);
                        handleDone?.Invoke();

                        return;
                    }

                    // On a server error the agreements UI is left open and handleDone is not
                    // called.
                    convergence.Ask<IMessageDisplay>()
                               .ShowMessage(errorMessage);
                },
                error =>
                {
                    preloader.LoadEnd();
                    // Unlike a failed initial check, a failed agree request does not quit the
                    // application or send a bug report.
                    convergence.Ask<IMessageDisplay>()
                               .ShowConnectionErrorMessage();
                },
                false);
    }

        private void HandleDecline()
        {
            // LoadBegin without a matching LoadEnd keeps the preloader visible while the
            // application shuts down.
            preloader.LoadBegin();
            Application.Quit();
        }
    }
}

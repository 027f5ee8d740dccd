/*
 * Sends the Dark Vaults status, enter and slot purchase requests through IXmlLoader and passes the
 * results to callbacks. Status and enter share one busy flag, so at most one of them is in flight.
 * A status request made while busy is dropped, and an enter request is retried every second until
 * the flag clears. Slot purchases ignore the flag and instead hold the global preloader from
 * request to response. The loader registers itself in Awake so screens can resolve it, and after
 * OnDestroy its response handlers return early.
 */
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.DarkVaults
{
    internal class DarkVaultsEntryDataLoader : MonoBehaviour
    {
        private ColosseumEtcInstancePathsProvider paths = default!;
        private IXmlLoader xmlLoader = default!;
        /// <summary>
        /// Set when a status or enter request starts, and cleared when its response or connection
        /// error arrives.
        /// </summary>
        private bool isStatusChannelBusy;
        private bool isDestroyed;
        private IMessageDisplay messageDisplay = default!;
        private ITweener tweener = default!;
        private IGlobalPreloader blocker = default!;

        private void Awake()
        {
            // It is registered in Awake so components created with it, such as
            // DarkVaultsEntryContent, can resolve it in their Start.
            MainConvergence.Register(this);
            xmlLoader = MainConvergence.Ask<IXmlLoader>();
            paths = MainConvergence.Ask<ColosseumEtcInstancePathsProvider>();
            messageDisplay = MainConvergence.Ask<IMessageDisplay>();
            tweener = MainConvergence.Ask<ITweener>();
            blocker = MainConvergence.Ask<IGlobalPreloader>();
        }

        internal void AskStatusNowIfNotBusy(Action<XDocument> handler)
        {
            // The request is dropped rather than queued; the caller's next poll or the pending
            // response covers it.
            if (isStatusChannelBusy)
            {
                return;
            }

            string url = paths.DarkVaultsStatusUrl;
            isStatusChannelBusy = true;
            xmlLoader.FetchAsync(
                url: url,
                successHandler: xDocument =>
                {
                    if (isDestroyed)
                    {
                        return;
                    }

                    // Any error value other than "0", including a missing one, is only logged. The
                    // document is still passed to the handler so the screen redraws.
                    string? error = xDocument.Root?.Attribute("error")?.Value;
                    if (error != "0")
                    {
                        Debug.LogError(string.IsNullOrWhiteSpace(error)
                            ? $"{nameof(DarkVaultsEntryDataLoader)} got null error in 'status' response, sorry."
                            : $"{nameof(DarkVaultsEntryDataLoader)} got error in 'status' response, sorry. Error: {error}");
                    }

                    isStatusChannelBusy = false;
                    handler(xDocument);
                },
                errorHandler: errorMessage =>
                {
                    if (isDestroyed)
                    {
                        return;
                    }

                    // On a connection error the busy flag is cleared so later status and enter
                    // calls can proceed.
                    isStatusChannelBusy = false;
                    MainConvergence
                        .Ask<IMessageDisplay>()
                        .ShowMessage(MainConvergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("common.ConnectionError"));
                },
                false,
                true);
        }

        internal void Enter(Action<bool> callback)
        {
            // While a status request is in flight, the call retries once per second, so the enter
            // click waits for the channel instead of being dropped.
            if (isStatusChannelBusy)
            {
                tweener.DelayedCall(1, () => Enter(callback));
                return;
            }

            string enterUrl = paths.DarkVaultsEnterUrl;
            isStatusChannelBusy = true;
            xmlLoader.FetchAsync(
                url: enterUrl,
                successHandler: xDocument =>
                {
                    if (isDestroyed)
                    {
                        return;
                    }

                    isStatusChannelBusy = false;
                    string? error = xDocument.Root?.Attribute("error")?.Value;
                    // A non-"0" error value is shown to the player and reported as failure, and
                    // only "0" gives callback(true).
                    if (error != "0")
                    {
                        messageDisplay.ShowMessage(error);
                        callback(false);
                    }
                    else
                    {
                        callback(true);
                    }
                },
                errorHandler: errorMessage =>
                {
                    if (isDestroyed)
                    {
                        return;
                    }

                    // The flag is cleared and the caller is told of the failure, so its Enter
                    // button is re-enabled.
                    isStatusChannelBusy = false;
                    callback(false);

                    throw new Exception($"{nameof(DarkVaultsEntryDataLoader)} could not make an enter request, sorry. URL: '{enterUrl}'. Error: {errorMessage}");
                },
                false);
        }

        /// <summary>
        /// The rule id is sent as btlg_id form data. The callback runs after any server response,
        /// even one with a non-"0" error, so the caller refreshes status either way. It is not
        /// called after a connection error.
        /// </summary>
        internal void BuySlot(int ruleId, Action callback)
        {
            string buyUrl = paths.DarkVaultsBuySlotUrl;
            var parameters = new Dictionary<string, string>
            {
                { "btlg_id", ruleId.ToString() }
            };

            // The success and error handlers both call LoadEnd before the isDestroyed check, so
            // the global preloader is released even if this loader is gone.
            blocker.LoadBegin();
            xmlLoader.FetchAsync(
                url: buyUrl,
                formData: parameters,
                successHandler: xDocument =>
                {
                    blocker.LoadEnd();

                    if (isDestroyed)
                    {
                        return;
                    }

                    string? error = xDocument.Root?.Attribute("error")?.Value;
                    if (error != "0")
                    {
                        messageDisplay.ShowMessage(error);
                    }

                    callback?.Invoke();
                },
                errorHandler: errorMessage =>
                {
                    blocker.LoadEnd();

                    if (isDestroyed)
                    {
                        return;
                    }

                    // A connection error shows the common message to the player and sends a silent
                    // bug report with the URL and error.
                    messageDisplay.ShowConnectionErrorMessage();
                    MainConvergence
                        .Ask<IBugReporter>()
                        .SendSilentBugReport(
                            header: $"{nameof(DarkVaultsEntryDataLoader)} could not make a slot buy request, sorry.",
                            body: $"{nameof(DarkVaultsEntryDataLoader)} could not make a slot buy request, sorry. URL: '{buyUrl}'. Error: {errorMessage}",
                            false);
                });
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);
            // Unregistered from MainConvergence; the flag makes responses still in flight return
            // without effects.
            isDestroyed = true;
        }
    }
}

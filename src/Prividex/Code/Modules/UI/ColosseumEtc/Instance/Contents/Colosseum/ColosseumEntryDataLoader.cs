/*
 * Wraps the server calls of the Colosseum entry screen. It fetches request_types on Start, then
 * sends status, team_info and join requests to paths.ColiseumUrl through IXmlLoader, with a t
 * parameter naming the action. Busy flags stop requests from overlapping: status and join share
 * one flag, and team_info has its own. Calls made while busy are dropped, except join, which
 * retries. A reply counts as a success only when its error attribute equals "0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.Colosseum
{
    internal class ColosseumEntryDataLoader : MonoBehaviour
    {
        private ColosseumEtcInstancePathsProvider paths;

        private IXmlLoader xmlLoader;

        /// <summary>
        /// Shared by status polls and join requests, so at most one of them is in flight at a time.
        /// </summary>
        private bool isStatusChannelBusy;

        private bool isTeamInfoChannelBusy;

        private bool isDestroyed;

        private IMessageDisplay messageDisplay;

        private ITweener tweener;

        /// <summary>
        /// Filled from the request_types reply; Enter keeps waiting while it is null.
        /// </summary>
        private string? requestTypeId;

        private void Awake()
        {
            // Registering in Awake, which Unity runs before Start, lets
            // ColosseumEntryContent.Start find this loader through MainConvergence.Ask.
            MainConvergence.Register(this);

            xmlLoader = MainConvergence.Ask<IXmlLoader>();
            paths = MainConvergence.Ask<ColosseumEtcInstancePathsProvider>();
            messageDisplay = MainConvergence.Ask<IMessageDisplay>();
            tweener = MainConvergence.Ask<ITweener>();
        }

        private void Start()
        {
            GetRequestTypeId();
        }

        internal void AskMyTeamInfoNowIfNotBusy(List<string> ids, Action<System.Xml.Linq.XDocument> handler)
        {
            // A call made while busy is dropped rather than queued, and its handler is never
            // invoked.
            if (isTeamInfoChannelBusy) return;

            string teamInfoUrl = paths.ColiseumUrl;

            // The ids are joined with commas, e.g. ["12", "34"] becomes "12,34".
            var parameters = new Dictionary<string, string>
            {
                { "t", "team_info" },
                { "ids", string.Join(",", ids) }
            };

            isTeamInfoChannelBusy = true;

            xmlLoader.FetchAsync(
                teamInfoUrl,
                parameters,
                (xDocument) =>
                {
                    if (isDestroyed) return;

                    var error = xDocument.Root?.Attribute("error")?.Value;

                    // A non-zero or missing error is only logged; the handler still receives the
                    // document.
                    if (error != "0")
                    {
                        Debug.LogError(string.IsNullOrWhiteSpace(error)
                            ? $"{nameof(ColosseumEntryDataLoader)} got null error in 'team_info' response, sorry. URL: '{teamInfoUrl}'."
                            : $"{nameof(ColosseumEntryDataLoader)} got error in 'team_info' response, sorry. Error: {error}");
                    }

                    // The flag is cleared on a successful fetch and also in the failure callback,
                    // so later team_info calls still get through.
                    isTeamInfoChannelBusy = false;

                    handler(xDocument);
                },
                (errorMessage) =>
                {
                    if (isDestroyed) return;

                    isTeamInfoChannelBusy = false;

                    throw new Exception(
                        $"{nameof(ColosseumEntryDataLoader)} could not make a 'team_info' request, sorry. URL: '{teamInfoUrl}'. Error: {errorMessage}");
                },
                true);
        }

        internal void AskStatusNowIfNotBusy(Action<System.Xml.Linq.XDocument> handler)
        {
            if (isStatusChannelBusy) return;

            string url = paths.ColiseumUrl;

            var parameters = new Dictionary<string, string>
            {
                { "t", "status" },
            };

            isStatusChannelBusy = true;

            xmlLoader.FetchAsync(
                url,
                parameters,
                (xDocument) =>
                {
                    if (isDestroyed) return;

                    isStatusChannelBusy = false;

                    var error = xDocument.Root?.Attribute("error")?.Value;

                    // Any error other than "0" drops the reply, so the handler only ever sees
                    // successful status documents.
                    if (error != "0")
                    {
                        return;
                    }

                    handler(xDocument);
                },
                (errorMessage) =>
                {
                    if (isDestroyed) return;

                    // The status busy flag is cleared here, so after a connection error
                    // later polls and joins still get through.
                    isStatusChannelBusy = false;

                    MainConvergence.Ask<IMessageDisplay>().ShowMessage(MainConvergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("common.ConnectionError"));
                },
                true);
        }

        internal void Enter(bool fightWithBots, Action<bool> callback)
        {
            // Joining waits while a status request is pending or the request type is unknown,
            // retrying after a delay of 1 until both are clear.
            if (isStatusChannelBusy || requestTypeId is null)
            {
                tweener.DelayedCall(1, () => Enter(fightWithBots, callback));
                return;
            }

            var enterUrl = paths.ColiseumUrl;

            var parameters = new Dictionary<string, string>
            {
                { "t", "join" },
                { "req_type", requestTypeId },
                { "bot", fightWithBots ? "1" : "0" },
            };

            // The join holds the status flag as well, so periodic polls are skipped until it
            // returns.
            isStatusChannelBusy = true;

            xmlLoader.FetchAsync(
                enterUrl,
                parameters,
                (xDocument) =>
                {
                    if (isDestroyed) return;

                    isStatusChannelBusy = false;

                    var error = xDocument.Root?.Attribute("error")?.Value;

                    // A non-zero error code is shown to the player unchanged and reported as a
                    // failure.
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
              (errorMessage) =>
                {
                    if (isDestroyed) return;

                    isStatusChannelBusy = false;
                    // The callback runs before the exception, so the caller still learns of the
                    // failure.
                    callback(false);

                    throw new Exception(
                        $"{nameof(ColosseumEntryDataLoader)} could not make a 'join' request, sorry. URL: '{enterUrl}'. Error: {errorMessage}");
                });
        }

        private void GetRequestTypeId()
        {
            string url = paths.ColiseumUrl;

            var parameters = new Dictionary<string, string>
            {
                { "t", "request_types" },
            };

            xmlLoader.FetchAsync(
                url,
                parameters,
                (xDocument) =>
                {
                    if (isDestroyed) return;

                    var error = xDocument.Root?.Attribute("error")?.Value;

                    // An empty or missing error code throws. Any other non-zero code is shown, and
                    // the id is still read afterward.
                    if (error != "0")
                    {
                        if (string.IsNullOrWhiteSpace(error))
                        {
                            throw new Exception(
                                $"{nameof(ColosseumEntryDataLoader)} got null error in 'request_types' response, sorry. URL: '{url}'.");
                        }

                        messageDisplay.ShowMessage(error);
                    }

                    // Taken from the first request_type element; if that element is absent the id
                    // stays null and Enter keeps retrying.
                    requestTypeId = xDocument.Root?.Element("request_type")?.Attribute("id")?.Value;
                },
                (errorMessage) =>
                {
                    if (isDestroyed) return;

                    throw new Exception(
                        $"{nameof(ColosseumEntryDataLoader)} could not make a 'request_types' request, sorry. URL: '{url}'. Error: {errorMessage}");
                },
                true);
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);

            // Pending fetch callbacks check this flag and do nothing after destruction.
            isDestroyed = true;
        }

    }
}

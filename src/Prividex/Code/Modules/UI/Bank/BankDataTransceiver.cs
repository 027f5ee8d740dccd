/*
 * Bank server requests are issued here and routed through one shared preloader and one error path.
 * The component registers itself with the convergence registry in Awake, so other bank UI code can
 * fetch it with Ask, and it resolves the loader and preloader in Start. Each request method raises
 * the preloader, appends a path to the main host URL, adds form parameters and hands everything to
 * FetchAsync. Results go to HandleSuccess, or to an inline lambda for the two sort saves. Failures
 * go to HandleError.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Bank
{
    /// <summary>
    /// Sends bank requests to the server and shows the global preloader while each one is in
    /// flight.
    /// </summary>
    public class BankDataTransceiver : MonoBehaviour
    {
        /// <summary>
        /// The same registry is used three ways: to register this component, to resolve services in
        /// Start, and to look up the host provider and message display on every request.
        /// </summary>
        [SerializeField] private AbstractConvergence convergence;

        /// <summary>
        /// Stays null until Start runs, so any request made earlier would fail on its first line.
        /// </summary>
        private IXmlLoader xmlLoader;
        private IGlobalPreloader blocker;

        private void Awake()
        {
            // Registering in Awake makes the component available to callers such as the chest
            // sortable wrapper, which asks for it when it saves a sort order.
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            // The null-conditional guards teardown in case the serialized reference has already
            // been destroyed or was never assigned.
            convergence?.Unregister(this);
        }

        private void Start()
        {
            // Services are resolved in Start, so no request method may be called before Start has
            // run.
            blocker = convergence.Ask<IGlobalPreloader>();
            xmlLoader = convergence.Ask<IXmlLoader>();
        }

        internal void SaveChestSorting(IEnumerable<long> itemIds, int chestId, Action callback)
        {
            // Every LoadBegin is paired with one LoadEnd, from either the success lambda or
            // HandleError, so the preloader never stays shown.
            blocker.LoadBegin();
            // The chest id is appended straight to the sort mode, so chest 3 gives
            // sort_mode=safe_3. The path has no leading slash and is joined as is to whatever
            // GetMainHostUrl returns.
            string adress = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() +
                            "srv/user/bpxml?mode=save_sort&sort_mode=safe_" + chestId;
            // The ids are joined in the order given, so [12, 7, 30] is sent as "12,7,30". An empty
            // sequence sends an empty string.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"sort", string.Join(",", itemIds)}
            };

            // The server's reply document is discarded here. Unlike HandleSuccess, a null callback
            // is tolerated, and on failure the callback is not invoked.
            xmlLoader.FetchAsync(adress, parameters,
                _ =>
                {
                    blocker.LoadEnd();
                    callback?.Invoke();
                }, HandleError);
        }

        /// <summary>
        /// This matches SaveChestSorting except that the sort mode is the fixed safe_real value and
        /// no chest id is used.
        /// </summary>
        internal void SaveSafeSorting(IEnumerable<long> itemIds, Action callback)
        {
            blocker.LoadBegin();
            string adress = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() +
                            "srv/user/bpxml?mode=save_sort&sort_mode=safe_real";
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"sort", string.Join(",", itemIds)}
            };

            xmlLoader.FetchAsync(adress, parameters,
                _ =>
                {
                    blocker.LoadEnd();
                    callback?.Invoke();
                }, HandleError);
        }

        /// <summary>
        /// Unlike the sort saves, the content loaders send the action as a form parameter to the
        /// bankxml path.
        /// </summary>
        internal void LoadChestTabContentData(Action<System.Xml.Linq.XDocument> handler)
        {
            blocker.LoadBegin();
            string adress = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"action", "safe_get_content_matrix"}
            };

            xmlLoader.FetchAsync(adress, parameters,
                xDocument => HandleSuccess(xDocument, handler), HandleError);
        }

        /// <summary>
        /// The ids are comma-joined in list order, the same way the sort saves join theirs.
        /// </summary>
        internal void LoadSupplementaryItemDatas(List<long> itemIds, Action<System.Xml.Linq.XDocument> handler)
        {
            blocker.LoadBegin();
            string adress = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"action", "safe_get_content_items"},
                {"item_ids", string.Join(",", itemIds)}
            };

            xmlLoader.FetchAsync(adress, parameters,
                xDocument => HandleSuccess(xDocument, handler), HandleError);
        }

        /// <summary>
        /// The safe tab loads through its own action, separate from the chest tab's content matrix.
        /// </summary>
        internal void LoadSafeTabContentData(Action<System.Xml.Linq.XDocument> handler)
        {
            blocker.LoadBegin();
            string adress = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"action", "safe_real_get_content"}
            };

            xmlLoader.FetchAsync(adress, parameters,
                xDocument => HandleSuccess(xDocument, handler), HandleError);
        }

        internal void LoadServicesTabContentData(Action<System.Xml.Linq.XDocument> handler)
        {
            blocker.LoadBegin();
            // The action goes in the query string, and the trailing false argument is passed
            // through to FetchAsync unchanged.
            string adress = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php?t=info";

            // This FetchAsync overload takes no parameter dictionary, so the query string is all
            // the server receives.
            xmlLoader.FetchAsync(adress,
                xDocument => HandleSuccess(xDocument, handler), HandleError, false);
        }

        /// <summary>
        /// Both the price and the target chest id go to the server as plain integer strings.
        /// </summary>
        internal void BuyChestCell(int selectedChestId, int cellPrice, Action<System.Xml.Linq.XDocument> handler)
        {
            blocker.LoadBegin();
            string adress = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"action", "safe_buy_new_cell"},
                {"price", cellPrice.ToString()},
                {"safe_id", selectedChestId.ToString()}
            };

            xmlLoader.FetchAsync(adress, parameters,
                xDocument => HandleSuccess(xDocument, handler), HandleError);
        }

        internal void BuySafeCell(int cellPrice, bool usePremiumMoney, Action<System.Xml.Linq.XDocument> handler)
        {
            blocker.LoadBegin();
            string adress = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            // Only one currency field carries the price: with usePremiumMoney and price 50,
            // crystall is "50" and art_price is "0", and the reverse otherwise.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"action", "safe_buy_new_cell_cry"},
                {"price", cellPrice.ToString()},
                {"crystall", (usePremiumMoney ? cellPrice : 0).ToString()},
                {"art_price", (usePremiumMoney ? 0 : cellPrice).ToString()}
            };

            xmlLoader.FetchAsync(adress, parameters,
                xDocument => HandleSuccess(xDocument, handler), HandleError);
        }

        internal void BuyExtendedAccess(int price, bool usePremiumMoney, Action<System.Xml.Linq.XDocument> handler)
        {
            blocker.LoadBegin();
            string adress = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            // This request names its action with the key "t", not "action".
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"t", "safe_buy_all_safes_access"},
                {"crystall", (usePremiumMoney ? price : 0).ToString()},
                {"art_price", (usePremiumMoney ? 0 : price).ToString()}
            };

            xmlLoader.FetchAsync(adress, parameters,
                xDocument => HandleSuccess(xDocument, handler), HandleError);
        }

        /// <summary>
        /// The decimal amount uses the invariant culture, so 2.5 is always sent as "2.5" and never
        /// as "2,5" on a device with a comma locale.
        /// </summary>
        internal void Exchange(decimal amountToExchange, int sum, Action<System.Xml.Linq.XDocument> handler)
        {
            blocker.LoadBegin();
            string adress = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"t", "exchange"},
                {"amount", amountToExchange.ToString(CultureInfo.InvariantCulture)},
                {"summ", sum.ToString()}
            };

            xmlLoader.FetchAsync(adress, parameters,
                xDocument => HandleSuccess(xDocument, handler), HandleError);
        }

        /// <summary>
        /// The preloader is hidden before the handler runs, so a handler that starts a new request
        /// begins a fresh LoadBegin.
        /// </summary>
        private void HandleSuccess(System.Xml.Linq.XDocument xDocument, Action<System.Xml.Linq.XDocument> callback)
        {
            // The preloader is hidden before the callback runs, so a callback that throws still
            // leaves it hidden.
            blocker.LoadEnd();
            // The callback is invoked without a null check, so every loader that routes through
            // here must be given a non-null handler.
            callback.Invoke(xDocument);
        }

        /// <summary>
        /// Failures end the preloader and show a generic connection message; the caller's handler
        /// is never called.
        /// </summary>
        private void HandleError(string error)
        {
            blocker.LoadEnd();
            // The user sees only a generic connection message, and the raw error text goes only to
            // the log below.
            convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
            Debug.LogError("BankDataTransceiver could not load data. Error: " + error);
        }
    }
}

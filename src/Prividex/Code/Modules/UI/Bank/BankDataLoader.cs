/*
 * Builds requests for bank operations (loading chest, safe and services content, buying cells,
 * buying extended access, exchanging currency) and sends them through an XmlDataProvider to a
 * script under the main host URL. Each public method sets the server operation through an "action"
 * or "t" value and adds its own arguments. The parsed XDocument is then passed unchanged to the
 * caller's handler. Failures are only logged, so the handler is never called when a request fails.
 * Start must run before any of these methods, because it is the only place the provider is
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Xml;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Prividex.Code.Modules.UI.Bank
{
    public class BankDataLoader : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Stays null until Start runs, so calling a loader method before then throws a
        /// NullReferenceException.
        /// </summary>
        private XmlDataProvider xmlLoader;
        
        private void Start() {
            // The provider is looked up once here and reused, but the host URL is looked up again
            // on every request.
            xmlLoader = Convergence.Ask<XmlDataProvider>();
        }

        internal void LoadChestTabContentData(Action<System.Xml.Linq.XDocument> handler) {
            // Content is chosen by the "action" value, and every method builds its URL the same
            // way.
            var url = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            var parameters = new Dictionary<string, string> { { "action", "safe_get_content_matrix" } };
            xmlLoader.FetchAsync(
                url,
                parameters,
                xDocument => HandleSuccess(xDocument, handler),
                HandleError
            );
        }
        
        internal void LoadSupplementaryItemDatas(List<long> itemIds, Action<System.Xml.Linq.XDocument> handler) {
            var url = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            var parameters = new Dictionary<string, string>
            {
                { "action", "safe_get_content_items" },
                { "item_ids", string.Join(",", itemIds) }
            };
            xmlLoader.FetchAsync(
                url,
                parameters,
                xDocument => HandleSuccess(xDocument, handler),
                HandleError
            );
        }

        internal void LoadSafeTabContentData(Action<System.Xml.Linq.XDocument> handler) {
            var url = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            var parameters = new Dictionary<string, string> { { "action", "safe_real_get_content" } };
            xmlLoader.FetchAsync(
                url,
                parameters,
                xDocument => HandleSuccess(xDocument, handler),
                HandleError
            );
        }
        
        internal void LoadServicesTabContentData(Action<System.Xml.Linq.XDocument> handler) {
            // The operation selector is passed in the query string instead of a parameter
            // dictionary, so this method uses the FetchAsync overload that takes no parameters.
            var url = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php?t=info";
            xmlLoader.FetchAsync(
                url,
                xDocument => HandleSuccess(xDocument, handler),
                HandleError,
                false
            );
        } 
 
        internal void BuyChestCell(int selectedChestId, int cellPrice, Action<System.Xml.Linq.XDocument> handler) {
            var url = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            var parameters = new Dictionary<string, string>
            {
                { "action", "safe_buy_new_cell" },
                { "price", cellPrice.ToString() },
                { "safe_id", selectedChestId.ToString()}
            };
            xmlLoader.FetchAsync(
                url,
                parameters,
                xDocument => HandleSuccess(xDocument, handler),
                HandleError
            );
        }
        
        internal void BuySafeCell(int cellPrice, bool usePremiumMoney, Action<System.Xml.Linq.XDocument> handler) {
            var url = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            var parameters = new Dictionary<string, string>
            {
                { "action", "safe_buy_new_cell_cry" },
                { "price", cellPrice.ToString() },
                { "crystall", usePremiumMoney ? cellPrice.ToString() : "0" },
                { "art_price", !usePremiumMoney ? cellPrice.ToString() : "0" },
            };
            xmlLoader.FetchAsync(
                url,
                parameters,
                xDocument => HandleSuccess(xDocument, handler),
                HandleError
            );
        }
        
        internal void BuyExtendedAccess(int price, bool usePremiumMoney, Action<System.Xml.Linq.XDocument> handler) {
            var url = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            var parameters = new Dictionary<string, string>
            {
                { "t", "safe_buy_all_safes_access" },
                { "crystall", usePremiumMoney ? price.ToString() : "0" },
                { "art_price", !usePremiumMoney ? price.ToString() : "0"}
            };
            xmlLoader.FetchAsync(
                url,
                parameters,
                xDocument => HandleSuccess(xDocument, handler),
                HandleError
            );
        }

        internal void Exchange(decimal amountToExchange, int sum, Action<System.Xml.Linq.XDocument> handler) {
            var url = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/bankxml.php";
            var parameters = new Dictionary<string, string> { 
                { "t", "exchange" }, 
                { "amount", amountToExchange.ToString(CultureInfo.InvariantCulture) },
                { "summ", sum.ToString() }
            };
            xmlLoader.FetchAsync(
                url,
                parameters,
                xDocument => HandleSuccess(xDocument, handler),
                HandleError
            );
        }

        /// <summary>
        /// Passes the document straight through to the caller. A null callback would throw at
        /// Invoke.
        /// </summary>
        private void HandleSuccess(System.Xml.Linq.XDocument xDocument, Action<System.Xml.Linq.XDocument> callback) {
            callback.Invoke(xDocument);
        }
        
        /// <summary>
        /// Only logs the error. The caller's handler is not invoked, so UI waiting on it gets no
        /// notification of the failure.
        /// </summary>
        private void HandleError(string error) {
            Debug.LogError("BankDataLoader could not load data. Error: " + error);
        }
    }
}

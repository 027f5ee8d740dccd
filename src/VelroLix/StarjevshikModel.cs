/*
 * Keeps a sale list for a server-backed trade window. Items move between the player's inventory
 * and a separate list of items being offered, and each move asks the server for the total price.
 * Once server interaction is allowed, it loads the trade XML into ModelXml, whose
 * Left_frame.Fv.Param entries supply the exit, price and sell links used later. Exit, pricing and
 * selling go through queryTradeXml, which lets only one gated request be in flight at a time via
 * _queryIsOut. Item moves made while such a request is out are dropped, and a successful sale
 * tears the state down and loads it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using VelroLix.XmlModels.Starjevshik;
using UniRx;
using UnityEngine;

namespace VelroLix {
    public class StarjevshikModel: ServicesInitializerByServerReadyMonoBeh, IMoneyRowModel, IUiCloseHandler {
        /// <summary>
        /// Emits a snapshot array of the sale list after every add or remove, and an empty array on
        /// deinitialize.
        /// </summary>
        public IObservable<IItemModel[]> ItemModels = new Subject<IItemModel[]>();
        /// <summary>
        /// Holds the deserialized trade XML; it is null until the fetch in initialize succeeds, and
        /// null again after deinitialize.
        /// </summary>
        public IObservable<Root> ModelXml = new ReactiveProperty<Root>();

        [SerializeField]
        private ConvergenceConnectorValue _convergence;

        /// <summary>
        /// Clones of inventory items offered for sale, each carrying the amount offered rather than
        /// the inventory amount.
        /// </summary>
        private List<IItemModel> _leftModels;
        /// <summary>
        /// Inventory objects whose whole stack was moved to the sale list, kept so RemoveItem can
        /// put the same objects back into the inventory.
        /// </summary>
        private List<IItemModel> _removedItemModels;
        private IInventoryModelProvider _inventoryModelProvider;

        /// <summary>
        /// Total price as last reported by the server for the current sale list.
        /// </summary>
        private IntReactiveProperty _money = new IntReactiveProperty();

        public IObservable<int> GetMoneyObservable() => _money;

        private IMainHostNameProvider mainProvider;
        private XmlDataProvider xmlProvider;
        /// <summary>
        /// True while a gated request is in flight; AddItem and RemoveItem return early and other
        /// gated queries are refused until the response or error handler clears it.
        /// </summary>
        private bool _queryIsOut = false;

        /// <summary>
        /// Server readiness drives the lifetime: allowed builds the state, forbidden tears it down.
        /// </summary>
        protected override void serverInteractionIsAllowed() {
            base.serverInteractionIsAllowed();
            initialize();
        }

        protected override void serverInteractionIsForbidden() {
            base.serverInteractionIsForbidden();
            deinitialize();
        }

        private void initialize() {
            _leftModels = new List<IItemModel>();
            _removedItemModels = new List<IItemModel>();

            // Providers are asked from the connector on every initialize, so the reinitialize
            // after a sale picks them up again.
            mainProvider = _convergence.Value.Ask<IMainHostNameProvider>();
            xmlProvider = _convergence.Value.Ask<XmlDataProvider>();

            string url = $"game.php?mode=xml&flName=main";
            // The fetch is asynchronous and this method does not wait for it; Close returns early
            // while ModelXml is still null.
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + url, xDocument =>
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Root));
                XmlReader reader = xDocument.CreateReader();
                Root root = (Root)serializer.Deserialize(reader);

                (ModelXml as ReactiveProperty<Root>).Value = root;
            }, error =>
            {
                Debug.LogError("StarjevshikModel: XML document  failed to load, sorry. " + error);
            });

            _inventoryModelProvider = _convergence.Value.Ask<IInventoryModelProvider>();
        }

        /// <summary>
        /// Observers are told first that the sale list is empty and the price is zero, then the
        /// lists and XML are dropped; items in the sale list are not returned to the inventory
        /// here.
        /// </summary>
        private void deinitialize() {
            (ItemModels as Subject<IItemModel[]>).OnNext(new IItemModel[0]);
            _money.Value = 0;

            _leftModels?.Clear();
            _leftModels = null;

            _removedItemModels?.Clear();
            _removedItemModels = null;

            _inventoryModelProvider = null;
            (ModelXml as ReactiveProperty<Root>).Value = null;
        }

        /// <summary>
        /// Sends the exit link from the trade XML; when the server reports no error, onClose asks
        /// the game state checker to react. If a gated request is already out, nothing is sent.
        /// </summary>
        public void Close() {
            List<Param> parameters = (ModelXml as ReactiveProperty<Root>)?.Value?.Left_frame?.Fv?.Param;
            if (parameters == null) {
                return;
            }

            Param exitParam = parameters.Where(p => p.Name == "ExitLnk").First();
            if (exitParam == null) {
                return;
            }

            queryTradeXml(exitParam.Value.UnEscapeURL() ?? "", onClose);
        }

        private void onClose() {
            IGameStateChangeChecker checker = _convergence.Value.Ask<IGameStateChangeChecker>();
            checker.CheckGameStateChange();
        }

        /// <summary>
        /// Moves amount from an inventory item into the sale list, then republishes the list and
        /// asks for a new price.
        /// </summary>
        internal void AddItem(IItemModel model, int amount) {
            if (_queryIsOut) {
                return;
            }

            // Only a sale entry with a positive amount is reused; otherwise a fresh zero-amount
            // clone is appended, so the inventory object itself never enters the sale list.
            IItemModel foundModel = _leftModels.Where(i => i.Id == model.Id).FirstOrDefault();
            IItemModel targetModel = null;
            if (foundModel != null) {
                if (foundModel.Amount > 0) {
                    targetModel = foundModel;
                }
            }

            if (targetModel == null) {
                targetModel = clone(model);
                _leftModels.Add(targetModel);
            }

            targetModel.Amount += amount;

            IInventoryModel _inventoryModel = _inventoryModelProvider.GetInventoryModel();
            // Compared before subtracting: moving a whole stack, such as 4 of 4, removes the
            // inventory object, keeps it in _removedItemModels and leaves its Amount at 0; moving
            // 2 of 4 leaves it in the inventory with 2.
            if (model.Amount == amount) {
                _inventoryModel.RemoveItem(model);
                _removedItemModels.Add(model);
            }
            model.Amount -= amount;

            IItemModel[] items = _leftModels.ToArray();
            (ItemModels as Subject<IItemModel[]>).OnNext(items);
            
            // The price request sets _queryIsOut, so further moves are ignored until the server
            // answers.
            updateMoney();
        }

        /// <summary>
        /// Posts the last known price with the comma lists of ids and counts; the link gets a
        /// leading slash before the host is prefixed in the generic queryTradeXml.
        /// </summary>
        public void Sell() {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("param[price]", _money.Value);
            parameters.Add("param[items]", printItems());
            parameters.Add("param[count]", printAmounts());

            queryTradeXml("/" + (ModelXml as ReactiveProperty<Root>).Value.Left_frame.Fv.Param.Where(p => p.Name == "ActionLnk_autobuy").First().Value.UnEscapeURL(), parameters, (Action<XmlNode>)onSell, answerIsXml: true);
        }

        private void updateMoney() {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("items", printItems());
            parameters.Add("counts", printAmounts());

            // The answer is plain text rather than XML and is parsed as an integer in
            // onMoneyAnswerCame.
            queryTradeXml((ModelXml as ReactiveProperty<Root>).Value.Left_frame.Fv.Param.Where(p => p.Name == "PriceLnk_autobuy").First().Value.UnEscapeURL() ?? "", parameters, (Action<string>)onMoneyAnswerCame, answerIsXml: false);
        }

        private void onMoneyAnswerCame(string answer) {
            _money.Value = int.Parse(answer);
        }

        /// <summary>
        /// Rebuilds from scratch: the sale list is emptied, the trade XML is fetched again and the
        /// player model is refreshed.
        /// </summary>
        private void onSell(XmlNode obj) {
            deinitialize();
            initialize();

            ICurrentPlayerModelUpdater modelUpdater = _convergence.Value.Ask<ICurrentPlayerModelUpdater>();
            modelUpdater.UpdateCurrentPlayerModel();
        }

        /// <summary>
        /// Ids are joined by commas in sale-list order, so they line up position by position with
        /// printAmounts.
        /// </summary>
        private string printItems() {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < _leftModels.Count; i++) {
                if (i > 0) {
                    sb.Append(',');
                }
                sb.Append(_leftModels[i].Id);
            }

            return sb.ToString();
        }

        private string printAmounts() {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < _leftModels.Count; i++) {
                if (i > 0) {
                    sb.Append(',');
                }
                // An amount of 0 is sent as 1. For example, entries with ids 5 and 7 and amounts 3
                // and 0 give items "5,7" and counts "3,1".
                sb.Append(_leftModels[i].Amount == 0 ? "1" : _leftModels[i].Amount.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Calls the object's own MemberwiseClone through reflection, giving a shallow copy of the
        /// concrete type whose reference fields stay shared with the inventory item; only Amount is
        /// reset.
        /// </summary>
        private IItemModel clone(IItemModel model) {
            System.Reflection.MethodInfo cloneMethod = model.GetType().GetMethod(
                "MemberwiseClone",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            IItemModel copy = (IItemModel)cloneMethod.Invoke(model, new object[0]);
            copy.Amount = 0;
            return copy;
        }

        /// <summary>
        /// Moves amount from a sale entry back to the inventory. For example, returning 4 of a sale
        /// entry of 4 drops the entry; if the inventory lost that stack, the kept object with
        /// Amount 0 is re-added and ends at 0 + 4 = 4.
        /// </summary>
        internal void RemoveItem(IItemModel model, int amount) {
            if (_queryIsOut) {
                return;
            }

            if (model.Amount == amount) {
                _leftModels.Remove(model);
            }
            model.Amount -= amount;

            IInventoryModel _inventoryModel = _inventoryModelProvider.GetInventoryModel();

            List<IItemModel> allItems = _inventoryModel.GetAllItems();
            IItemModel existingItem = allItems.Where(m => m.Id == model.Id).FirstOrDefault();

            IItemModel foundLeftModel = null;
            if (existingItem == null) {
                // First throws if no kept object matches, so this relies on AddItem having
                // recorded the stack when it left the inventory.
                foundLeftModel = _removedItemModels.Where(m => m.Id == model.Id).First();
                _removedItemModels.Remove(foundLeftModel);

                IInventoryModel _invModel = _inventoryModel;
                _invModel.AddItems(new List<IItemModel>() { foundLeftModel });
            }
            else {
                foundLeftModel = existingItem;
            }
            
            foundLeftModel.Amount += amount;


            IItemModel[] items = _leftModels.ToArray();
            (ItemModels as Subject<IItemModel[]>).OnNext(items);

            updateMoney();
        }

        /// <summary>
        /// Fetches through the XML provider and returns false without sending when a gated request
        /// is out, true once the fetch starts; queueless requests neither check nor set the flag.
        /// </summary>
        private bool queryTradeXml(string url, Action callback, bool queueless = false) {
            if (!queueless && _queryIsOut) {
                return false;
            }

            if (!queueless) {
                _queryIsOut = true;
            }

            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + url, xDocument =>
            {
                if (!queueless) {
                    // The flag is cleared here and in the error handler below, so a later query
                    // can be sent once this one has finished.
                    _queryIsOut = false;
                }

                // An empty or "0" error attribute means success; "not_in_trade" hands off to the
                // game state checker, and any other code is shown to the player and logged.
                if (string.IsNullOrEmpty(xDocument.Root.Attribute("error").Value) || xDocument.Root.Attribute("error").Value == "0") {
                    callback?.Invoke();
                }
                else {
                    if (xDocument.Root.Attribute("error").Value == "not_in_trade") {
                        invokeTradeClosing();
                    }
                    else {
                        IMessageDisplay messageDisplay = _convergence.Value.Ask<IMessageDisplay>();
                        messageDisplay.ShowMessage(xDocument.Root.Attribute("error").Value);
                        Debug.LogWarning($"Ошибка при запросе к action.php: " + xDocument.Root.Attribute("error").Value);
                    }
                }

            }, error =>
            {
                if (!queueless) {
                    _queryIsOut = false;
                }
                Debug.LogError("StarjevshikModel: XML document  failed to load, sorry. " + error);
            }, false);

            return true;
        }


        /// <summary>
        /// Posts params through _httpServer and passes the callback either the root XmlNode or the
        /// raw string, chosen by answerIsXml; T must match that choice because the result is cast
        /// through object.
        /// </summary>
        private bool queryTradeXml<T>(string relativeUrl, IEnumerable<KeyValuePair<string, object>> @params, Action<T> callback, bool queueless = false, bool answerIsXml = true) {
            if (!queueless && _queryIsOut) {
                return false;
            }

            if (!queueless) {
                _queryIsOut = true;
            }

            string absoluteUrl = relativeUrl;
            // Links without a scheme are treated as relative and prefixed with _httpHost.Value.
            if (!absoluteUrl.Contains("://")) {
                absoluteUrl = _httpHost.Value + absoluteUrl;
            }

            _httpServer.PostRequestStringObservable(absoluteUrl, @params, null).Subscribe(answer =>
            {
                if (!queueless) {
                    // Same rule as the other overload: the error handler below also clears the
                    // flag.
                    _queryIsOut = false;
                }

                if (answerIsXml) {
                    XmlDocument xDocument = new XmlDocument();
                    xDocument.LoadXml(answer);

                    // Only a top-level element named root is checked for the error attribute.
                    XmlNode xmlRootNode = xDocument.SelectSingleNode("root");

                    XmlAttribute error = xmlRootNode.Attributes["error"];
                    if (string.IsNullOrEmpty(error.InnerText) || error.InnerText == "0") {
                        callback?.Invoke((T)(object)xmlRootNode);
                    }
                    else {
                        if (error.InnerText == "not_in_trade") {
                            invokeTradeClosing();
                        }
                        else {
                            IMessageDisplay messageDisplay = _convergence.Value.Ask<IMessageDisplay>();
                            messageDisplay.ShowMessage(error.InnerText);

                            Debug.LogWarning($"Ошибка при запросе к tradexml с параметрами " + printParams(@params) + ": " + error.InnerText);
                        }
                    }
                }
                else {
                    callback?.Invoke((T)(object)answer);
                }

            }, ex =>
            {
                if (!queueless) {
                    _queryIsOut = false;
                }
                Debug.LogError("StarjevshikModel: XML document  failed to load, sorry. " + ex.Message);
            });

            return true;
        }

        /// <summary>
        /// Formats pairs as {key, value} separated by commas, used only in the warning log, for
        /// example "{items, 5,7}, {counts, 3,1}".
        /// </summary>
        private string printParams(IEnumerable<KeyValuePair<string, object>> @params) {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (KeyValuePair<string, object> pair in @params) {
                if (i > 0) {
                    sb.Append(", ");
                }
                sb.Append($"{{{pair.Key}, {pair.Value}}}");
                i++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// The node argument is ignored; this does the same as onClose.
        /// </summary>
        private void invokeTradeClosing(XmlNode a = null) {
            IGameStateChangeChecker checker = _convergence.Value.Ask<IGameStateChangeChecker>();
            checker.CheckGameStateChange();
        }

        /// <summary>
        /// Closing the UI sends the exit link through Close.
        /// </summary>
        public void HandleUiClose() => Close();

    }
}

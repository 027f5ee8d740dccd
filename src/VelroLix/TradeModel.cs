/*
 * Runs a two-party trade against a server's trade XML endpoint and republishes its state as
 * reactive streams. Once server interaction is allowed, it builds the item serializer, fetches the
 * item factory and inventory provider, and starts polling the trade status at a fixed interval.
 * Each status answer is parsed into _lastStatus and published, then triggers two item queries, one
 * per side, whose answers become item models carrying the traded amounts. Player operations send
 * one request each. Add, remove and money operations then restart polling. Non-polling requests
 * share the queryIsOut flag, so only one of them can be in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    /// <summary>
    /// Relies on inherited members _httpHost, _httpServer and _serverInteractionIsAllowed, and on
    /// the base class calling serverInteractionIsAllowed and serverInteractionIsForbidden.
    /// </summary>
    public class TradeModel : ServicesInitializerByServerReadyMonoBeh
    {
        [SerializeField] private ConvergenceConnectorValue _convergence;
        [SerializeField] private IntValue _heroId;
        /// <summary>
        /// Polling period in seconds, handed to Observable.Interval in requestStatusQueueless.
        /// </summary>
        [SerializeField] private float _askingInterval = 3f;

        /// <summary>
        /// Exists only between the allow and forbid callbacks; onItemsCame deserializes with it.
        /// </summary>
        private XmlSerializer _itemsSerializer;
        private IItemModelsFactory _itemModelsFactory;
        private IInventoryModelProvider _inventoryModelProvider;
        /// <summary>
        /// Polling subscription; disposing it stops the periodic status requests.
        /// </summary>
        private IDisposable _itervalCT;
        /// <summary>
        /// Pending one-shot wait for the inventory model; while it is non-null, onItemsCame starts
        /// no second removal pass.
        /// </summary>
        private IDisposable _inventoryModelCT;

        /// <summary>
        /// Latest parsed status, a default struct until the first answer; onItemsCame takes
        /// per-user item amounts from it.
        /// </summary>
        private TradeStatus _lastStatus;

        /// <summary>
        /// Inventory snapshot taken during the removal pass; once set, no further removal pass
        /// starts.
        /// </summary>
        private List<IItemModel> _allInventoryItems;

        /// <summary>
        /// Declared as IObservable but created as BoolReactiveProperty or Subject, because the
        /// class casts each one back to push values; changing an initializer's type breaks those
        /// casts.
        /// </summary>
        public IObservable<bool> WeAreReady = new BoolReactiveProperty();
        public IObservable<bool> TheyAreReady = new BoolReactiveProperty();
        public IObservable<TradeStatus> TradeStatuses = new Subject<TradeStatus>();
        public IObservable<TradeUser> We = new Subject<TradeUser>();
        public IObservable<TradeUser> Them = new Subject<TradeUser>();
        public IObservable<IItemModel[]> OurItems = new Subject<IItemModel[]>();
        public IObservable<IItemModel[]> TheirItems = new Subject<IItemModel[]>();
        public IObservable<IItemModel> ItemsRemovedFromInventory = new Subject<IItemModel>();
        
        /// <summary>
        /// True only while the last status is in the Tradeliking state.
        /// </summary>
        public bool TudaSudaEnabled => _lastStatus.Status == TradelikeWindowState.Tradeliking;
        /// <summary>
        /// Written both by Ready/NotReady answers and by every status for the user whose id equals
        /// _heroId.
        /// </summary>
        public bool IsReady { get; private set; }
        /// <summary>
        /// Taken from the We user's money in each status answer.
        /// </summary>
        public int CurrentMoneyAmount { get; private set; }


        /// <summary>
        /// Disposes both subscriptions so that no poll or inventory callback fires after
        /// destruction.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            _itervalCT?.Dispose();
            _itervalCT = null;
            _inventoryModelCT?.Dispose();
            _inventoryModelCT = null;
            _allInventoryItems?.Clear();
            _allInventoryItems = null;
        }

        /// <summary>
        /// Serializer and services must be in place before the first status request, because its
        /// answer triggers item queries that use them.
        /// </summary>
        protected override void serverInteractionIsAllowed()
        {
            Debug.LogError("That's odd! " + name);
            base.serverInteractionIsAllowed();
            _itemsSerializer = new XmlSerializer(typeof(FullItemData));
            _itemModelsFactory = _convergence.Value.Ask<IItemModelsFactory>();
            _inventoryModelProvider = _convergence.Value.Ask<IInventoryModelProvider>();
            requestStatusQueueless();
        }

        /// <summary>
        /// Stops polling; requestStatusQueueless also checks _serverInteractionIsAllowed, so no new
        /// polling starts until allowed again.
        /// </summary>
        protected override void serverInteractionIsForbidden()
        {
            base.serverInteractionIsForbidden();
            _itervalCT?.Dispose();
            _itervalCT = null;
            _itemsSerializer = null;
            _itemModelsFactory = null;
            _inventoryModelProvider = null;
        }

        /// <summary>
        /// Status polls are queueless, so they run even while a player operation holds queryIsOut.
        /// </summary>
        private void onIntervalCame() =>
            queryTradeXml(getParams("status"), onStatusCame, true);

        /// <summary>
        /// Returns false without sending while another non-queueless request is out; on success,
        /// status is re-requested and polling restarted.
        /// </summary>
        public bool AddItem(IItem item, int amount) =>
            queryTradeXml(getItemOpParams("add_item", item, amount), requestStatusQueueless);


        /// <summary>
        /// The callback runs only on a successful answer, before the status refresh.
        /// </summary>
        public bool RemoveItem(IItem item, int amount, Action callback) =>
            queryTradeXml(getItemOpParams("remove_item", item, amount), xml => {
                callback?.Invoke();
                requestStatusQueueless(xml);
            });

        /// <summary>
        /// On success, follows the same closing path as a not_in_trade error.
        /// </summary>
        public bool CancelTrade() =>
            queryTradeXml(getParams("cancel"), invokeTradeClosing);

        /// <summary>
        /// The flag is set only after the server accepts, and the next status may overwrite it.
        /// </summary>
        public bool Ready() =>
            queryTradeXml(getParams("ready"), _ => {
                ((BoolReactiveProperty)WeAreReady).Value = true;
                IsReady = true;
            });

        public bool NotReady() =>
            queryTradeXml(getParams("not_ready"), _ => {
                ((BoolReactiveProperty)WeAreReady).Value = false;
                IsReady = false;
            });

        public bool SetMoney(int amount)
        {
            var @params = getParams("set_money");
            @params.Add("amount", amount);
            return queryTradeXml(@params, requestStatusQueueless);
        }

        public void Confirm() =>
            queryTradeXml(getParams("confirm"), onConfirmed);

        /// <summary>
        /// The answer content is ignored; any successful confirm closes the trade.
        /// </summary>
        private void onConfirmed(XmlNode answer)
        {
            invokeTradeClosing();
        }

        /// <summary>
        /// The unused parameter lets this serve directly as an XML answer callback.
        /// </summary>
        private void invokeTradeClosing(XmlNode a = null)
        {
            Debug.Log("Закрываем TradeUi");
            var gameStateChangeChecker = _convergence.Value.Ask<IGameStateChangeChecker>();
            gameStateChangeChecker.CheckGameStateChange();
        }

        /// <summary>
        /// Turns the items answer into item models. Every child of root must deserialize as
        /// FullItemData. Each model's Amount is replaced by the amount offered in the trade; an
        /// answer holding an item id missing from the last status is outdated and dropped.
        /// </summary>
        private void onItemsCame(XmlNode root, TradeUserType userType)
        {
            // Each child is reparsed as its own document so XmlSerializer reads it as a standalone
            // FullItemData.
            List<XDocument> xNodes = new List<XDocument>();
            foreach (XmlNode rootChildNode in root)
                xNodes.Add(XDocument.Parse(rootChildNode.OuterXml));

            IItemModel[] itemModels = new IItemModel[xNodes.Count];
            for (int i = 0; i < xNodes.Count; i++)
            {
                FullItemData fid = (FullItemData)_itemsSerializer.Deserialize(xNodes[i].CreateReader());

                IItemModel im = _itemModelsFactory.ProduceEmptyModel();
                im.PopulateFromFullData(fid);
                itemModels[i] = im;
            }

            // _lastStatus may already be newer than the status that sent this query.
            var tradeUser = userType == TradeUserType.We ? _lastStatus.We : _lastStatus.NotWe;
            var tradeUserItems = tradeUser.Items ?? new TradeUserItem[0];
            for (int iId = 0; iId < itemModels.Length; iId++)
            {
                var itemModel = itemModels[iId];
                // Example: the status lists id 42 with amount 3, so model 42 gets Amount 3
                // whatever its full data held.
                var tradeUserItem = tradeUserItems
                    .Where(tui => tui.Id == itemModel.Id)
                    .ToArray();
                // The exit happens mid-loop, so earlier models keep their new amounts but nothing
                // is published.
                if (tradeUserItem.Length == 0)
                    return;
                itemModel.Amount = tradeUserItem[0].Amount;
            }

           // Runs only for our side, and only while neither a snapshot nor a pending wait exists.
           if (userType == TradeUserType.We && _allInventoryItems == null && _inventoryModelCT == null)
            {
                // Waits until the provider yields a non-null inventory model.
                _inventoryModelCT = _inventoryModelProvider.GetInventoryModel()
                    .ObserveEveryValueChanged(i => i)
                    .Where(i => i != null)
                    .Subscribe(im => {
                        // Subtracts offered amounts from inventory. Example: 5 of id 42 in
                        // inventory and 3 offered leaves 2; offering all 5 leaves 0, so the item
                        // is removed and announced.
                        Action<IInventoryModel> remover = inventoryModel => {
                             _allInventoryItems = inventoryModel.GetAllItems();

                            // Removal waits until the scan over the snapshot has finished.
                            List<IItemModel> itemsToRemove = new List<IItemModel>();

                             _allInventoryItems.ForEach(inventoryItemModel => {
                                 var itemsMatched = itemModels
                                     .Where(model => inventoryItemModel.Id == model.Id);
                                 if (itemsMatched.Any())
                                 {
                                     inventoryItemModel.Amount -= itemsMatched.First().Amount;
                                     // Only an exact zero triggers removal.
                                     if (inventoryItemModel.Amount == 0) itemsToRemove.Add(inventoryItemModel);
                                 }
                             });

                             for (var iItemRemovingLoop = 0; iItemRemovingLoop < itemsToRemove.Count; iItemRemovingLoop++)
                             {
                                 inventoryModel.RemoveItem(itemsToRemove[iItemRemovingLoop]);
                                 ((Subject<IItemModel>)ItemsRemovedFromInventory).OnNext(itemsToRemove[iItemRemovingLoop]);
                             }
                        };

                        if (im.FullDataSet) // because `GetAllItems()` just might stuck
                            remover(im);
                        else
                        {
                            // Unsubscribes itself first, so the pass runs once per wait.
                            void onFullData()
                            {
                                im.OnFullDataChange -= onFullData;
                                remover(im);
                            }
                            im.OnFullDataChange += onFullData;
                        }

                        // Disposing on the first emission makes the wait one-shot.
                        _inventoryModelCT?.Dispose();
                        _inventoryModelCT = null;
                    });

                // When the model was already available, the callback ran inside Subscribe and
                // disposed nothing, because the field was still unassigned; this disposes the
                // subscription Subscribe returned.
                if (_allInventoryItems != null) {
                    _inventoryModelCT?.Dispose();
                    _inventoryModelCT = null;
                }
            }

            // Publishes even for an empty answer; an unrecognised type publishes nothing.
            switch (userType)
            {
                case TradeUserType.We:
                    ((Subject<IItemModel[]>)OurItems).OnNext(itemModels);
                    break;
                case TradeUserType.NotWe:
                    ((Subject<IItemModel[]>)TheirItems).OnNext(itemModels);
                    break;
            }
        }

        /// <summary>
        /// int.Parse throws on a missing or non-numeric attribute, and the status is then neither
        /// stored nor published.
        /// </summary>
        private void onStatusCame(XmlNode root)
        {
            TradeStatus lastStatus = default(TradeStatus);
            lastStatus.TradeId = int.Parse(root.Attributes["id"].InnerText);
            lastStatus.Status = (TradelikeWindowState)int.Parse(root.Attributes["status"].InnerText);
            lastStatus.Money = int.Parse(root.Attributes["money"].InnerText);

            // Each child is one user, sorted by its sender attribute; a second user of the same
            // type overwrites the first.
            foreach (XmlNode userNode in root.ChildNodes)
            {
                TradeUser tradeUser = default(TradeUser);
                tradeUser.UserId = int.Parse(userNode.Attributes["id"].InnerText);
                tradeUser.Name = userNode.SelectSingleNode("nick").InnerText;
                tradeUser.Type = (TradeUserType)int.Parse(userNode.Attributes["sender"].InnerText);
                tradeUser.Status = (TradelikeUserStatus)int.Parse(userNode.Attributes["status"].InnerText);
                tradeUser.Money = int.Parse(userNode.Attributes["money"].InnerText);
                tradeUser.Tax = int.Parse(userNode.Attributes["tax"].InnerText);
                List<TradeUserItem> uis = new List<TradeUserItem>();
                // Children other than item, such as nick, are skipped.
                foreach (XmlNode itemNode in userNode)
                {
                    if (itemNode.Name != "item")
                        continue;
                    TradeUserItem tui = default(TradeUserItem);
                    tui.Id = int.Parse(itemNode.Attributes["id"].InnerText);
                    tui.Amount = int.Parse(itemNode.Attributes["amount"].InnerText);
                    uis.Add(tui);
                }
                tradeUser.Items = uis.ToArray();

                if (tradeUser.Type == TradeUserType.We)
                    lastStatus.We = tradeUser;
                else
                    lastStatus.NotWe = tradeUser;

                if (tradeUser.Type == TradeUserType.We)
                {
                    CurrentMoneyAmount = tradeUser.Money;
                }

                // Readiness is matched by user id against _heroId, not by sender type.
                if (_heroId.Value == tradeUser.UserId)
                    IsReady = tradeUser.Status == TradelikeUserStatus.IsReadyForDeal1 ||
                              tradeUser.Status == TradelikeUserStatus.IsReadyForDeal2;

                var changingReadinessProperty = _heroId.Value == tradeUser.UserId ? WeAreReady : TheyAreReady;
                ((BoolReactiveProperty)changingReadinessProperty).Value = tradeUser.Status == TradelikeUserStatus.IsReadyForDeal1 ||
                                               tradeUser.Status == TradelikeUserStatus.IsReadyForDeal2;
            }

            // Stored before publishing, so subscribers and the item answers that follow read this
            // status.
            _lastStatus = lastStatus;

            ((Subject<TradeStatus>)TradeStatuses).OnNext(lastStatus);
            ((Subject<TradeUser>)We).OnNext(lastStatus.We);
            ((Subject<TradeUser>)Them).OnNext(lastStatus.NotWe);

            // After the opponent cancels, no item queries are sent.
            if (lastStatus.Status != TradelikeWindowState.OpponentCanceledTheTradelike)
            {
                queryTradeXml(getItemsParams(TradeUserType.We, lastStatus), onItemsCame, TradeUserType.We, true);
                queryTradeXml(getItemsParams(TradeUserType.NotWe, lastStatus), onItemsCame, TradeUserType.NotWe, true);
            }
        }

        /// <summary>
        /// The optional node lets this act as an answer callback. The old timer is dropped, one
        /// poll is sent at once, and a fresh interval starts, so the next poll comes a full period
        /// later.
        /// </summary>
        private void requestStatusQueueless(XmlNode a = null)
        {
            if (_serverInteractionIsAllowed)
            {
                _itervalCT?.Dispose();
                _itervalCT = null;
                onIntervalCame();

                if (_itervalCT == null)
                    _itervalCT = Observable.Interval(TimeSpan.FromSeconds(_askingInterval)).Subscribe(__ => onIntervalCame());
            }
        }

        private IEnumerable<KeyValuePair<string, object>> getItemOpParams(string op, IItem item, int amount)
        {
            var @params = getParams(op);
            @params.Add("item_id", item.Model.Id);
            @params.Add("amount", amount);
            return @params;
        }

        /// <summary>
        /// Example: items 7, 12 and 30 give art_arr "7,12,30"; no items give an empty string.
        /// </summary>
        private IEnumerable<KeyValuePair<string, object>> getItemsParams(TradeUserType userType, TradeStatus status)
        {
            var @params = getParams("items");
            @params.Add("sender", (int)userType);

            var tradeUser = userType == TradeUserType.We ? status.We : status.NotWe;
            var sb = new StringBuilder();
            for (int iItem = 0; iItem < tradeUser.Items.Length; iItem++)
            {
                if (iItem > 0)
                    sb.Append(',');
                sb.Append(tradeUser.Items[iItem].Id);
            }

            var items = sb.ToString();

            @params.Add("art_arr", items);
            return @params;
        }

        /// <summary>
        /// Every request carries the operation name under t and a Unix timestamp.
        /// </summary>
        private Dictionary<string, object> getParams(string t)
        {
            Dictionary<string, object> @params = new Dictionary<string, object>();
            @params.Add("t", t);
            @params.Add("fl_request_timestamp", DateTimeExtensions.GetUnixTime());

            return @params;
        }

        /// <summary>
        /// True while a non-queueless request awaits its answer.
        /// </summary>
        public bool queryIsOut = false;

        /// <summary>
        /// Binds the extra argument so a two-argument handler fits the single-node callback.
        /// </summary>
        private bool queryTradeXml<T>(IEnumerable<KeyValuePair<string, object>> @params, Action<XmlNode, T> callback, T callbackParam, bool queueless = false)
        {
            Action<XmlNode> xmlCallback = root =>
            {
                callback?.Invoke(root, callbackParam);
            };

            return queryTradeXml(@params, xmlCallback, queueless);
        }

        private bool queryTradeXml(IEnumerable<KeyValuePair<string, object>> @params, Action<XmlNode> callback, bool queueless = false)
        {
            // Queueless requests neither check nor set the flag.
            if (!queueless && queryIsOut)
                return false;

            if (!queueless)
            {
                queryIsOut = true;
            }

            // The rnd value is random for each request.
            var tail = $"/xml/tradexml.php?rnd={UnityEngine.Random.Range(0f, 4294967296f)}";
            string url = _httpHost.Value + tail;

            _httpServer
                .PostRequestStringObservable(url, @params)
                .Subscribe(
                    (answer) => {
                        // The flag is released before parsing, so a malformed answer cannot leave
                        // it set.
                        if (!queueless)
                        {
                            queryIsOut = false;
                        }

                        XmlDocument xmlDoc = new XmlDocument();
                        // A null resolver stops LoadXml from resolving external resources.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(answer);

                        XmlNode rootNode = xmlDoc.SelectSingleNode("root");
                        var errorAttribute = rootNode.Attributes["error"];

                        // An empty error or "0" counts as success.
                        if (
                            string.IsNullOrEmpty(errorAttribute.InnerText) ||
                            errorAttribute.InnerText == "0")
                            callback?.Invoke(rootNode);
                        else
                        {
                            // not_in_trade closes the trade instead of showing a message.
                            if (errorAttribute.InnerText == "not_in_trade")
                                invokeTradeClosing();
                            else
                            {
                                var msgDisplay = _convergence.Value.Ask<IMessageDisplay>();
                                msgDisplay.ShowMessage(errorAttribute.InnerText);

                                Debug.LogWarning($"Ошибка при запросе к tradexml с параметрами {NetworkExtensions.PrintParams(@params)}: " +
                                               $"{errorAttribute.InnerText}");
                            }
                        }
                    },
                    (ex) => {
                        // A transport failure also releases the flag so later operations can be
                        // sent.
                        if (!queueless)
                        {
                            queryIsOut = false;
                        }

                        Debug.LogError("TradeModel: XML document  failed to load, sorry. " + ex.Message);
                    });

            // True means the request was sent, not that it succeeded.
            return true;
        }
    }
}

/*
 * Base for a trade-like session driven by polling one XML endpoint. When server interaction
 * becomes allowed, it creates the item serializer, resolves the item-model factory and starts
 * polling. updateDataQueueless sends one status query at once and restarts a repeating timer, and
 * every status reply goes to the subclass's onStatusCame. Every command posts to the same _url
 * through queryXml with a different "t" value. Replies to add, remove and readiness commands
 * restart the poll. A reply that reports the user is not in the trade, and every confirm or cancel
 * reply, make the game-state checker re-evaluate. Forbidden interaction or destruction stops the
 * timer.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public abstract class TradelikeModel : ServicesInitializerByServerReadyMonoBeh
    {
        public IObservable<bool> BothAreReady => _bothAreReady;
        public IObservable<bool> WeAreReady => _weAreReady;
        public IObservable<bool> TheyAreReady => _theyAreReady;
        public abstract IObservable<bool> ConfirmationAwaiting { get; }
        /// <summary>
        /// These are plain subjects, so a subscriber only receives values pushed after it
        /// subscribed.
        /// </summary>
        public IObservable<IItemModel[]> OurItems { get; private set; } = new Subject<IItemModel[]>();
        public IObservable<IItemModel[]> TheirItems { get; private set; } = new Subject<IItemModel[]>();
        public IObservable<IItemModel> ItemsRemovedFromInventory { get; private set; } = new Subject<IItemModel>();
        /// <summary>
        /// True only in the Tradeliking state. The presenter checks it before moving any item.
        /// </summary>
        public bool TudaSudaEnabled => _currentState.Value == TradelikeWindowState.Tradeliking;
        public int CurrentWalletMoneyAmount { get; protected set; }

        public IObservable<TradelikeWindowState> CurrentState => _currentState;

        [SerializeField]
        protected ConvergenceConnectorValue _convergence;
        [SerializeField]
        private float _askingInterval = 3f;
        [SerializeField]
        [Tooltip("Урл для всех команд")]
        protected string _url = "/xml/tradexml.php";

        /// <summary>
        /// Subclasses write these from status replies, and the public properties expose them
        /// read-only. Because they are reactive properties, a new subscriber gets the current value
        /// at once.
        /// </summary>
        protected BoolReactiveProperty _bothAreReady = new BoolReactiveProperty();
        protected BoolReactiveProperty _weAreReady = new BoolReactiveProperty();
        protected BoolReactiveProperty _theyAreReady = new BoolReactiveProperty();
        protected ReactiveProperty<TradelikeWindowState> _currentState = new ReactiveProperty<TradelikeWindowState>();

        protected XmlSerializer _itemsSerializer;
        protected IItemModelsFactory _itemModelsFactory;

        /// <summary>
        /// Handle of the polling timer. It is null whenever no timer is running.
        /// </summary>
        private IDisposable _itervalCT;

        protected override void OnDestroy()
        {
            base.OnDestroy();

            _itervalCT?.Dispose();
            _itervalCT = null;
        }

        protected override void serverInteractionIsAllowed()
        {
            base.serverInteractionIsAllowed();

            // Set up before the first poll is sent.
            _itemsSerializer = new XmlSerializer(typeof(FullItemData));
            _itemModelsFactory = _convergence.Value.Ask<IItemModelsFactory>();

            updateDataQueueless();
        }

        protected override void serverInteractionIsForbidden()
        {
            base.serverInteractionIsForbidden();
            _itervalCT?.Dispose();
            _itervalCT = null;

            _itemsSerializer = null;
            _itemModelsFactory = null;
        }

        public void AddItem(IItem item, int amount, Action callback) =>
            queryXml(_url, NetworkExtensions.NewParameters()
                .AddFlTimeStamp()
                .AddParam("t", "add_item")
                .AddParam("item_id", item.Model.Id)
                .AddParam("amount", amount), (xml) =>
                {
                    // The caller's callback runs first. Polling is then restarted with an
                    // immediate status query.
                    callback?.Invoke();
                    updateDataQueueless(xml);
                });

        public void RemoveItem(IItem item, int amount, Action callback) =>
            queryXml(_url, NetworkExtensions.NewParameters()
                .AddFlTimeStamp()
                .AddParam("t", "remove_item")
                .AddParam("item_id", item.Model.Id)
                .AddParam("amount", amount), (xml) =>
                    {
                        callback?.Invoke();
                        updateDataQueueless(xml);
                    });

        public void Refresh() => updateDataQueueless();

        /// <summary>
        /// Restarts polling: it disposes any running timer, queries status now, then starts a new
        /// interval, so the next tick comes a full _askingInterval later. It does nothing while
        /// server interaction is forbidden.
        /// </summary>
        private void updateDataQueueless(XDocument answer = null)
        {
            if (_serverInteractionIsAllowed)
            {
                _itervalCT?.Dispose();
                _itervalCT = null;

                onIntervalCame();

                if (_itervalCT == null)
                    _itervalCT = Observable.Interval(TimeSpan.FromSeconds(_askingInterval))
                        .Subscribe(__ => onIntervalCame());
            }
        }

        private void onIntervalCame() => queryModel();

        private void queryModel() => queryXml(_url, NetworkExtensions.NewParameters().AddFlTimeStamp().AddParam("t", "status"), onStatusCame);

        protected abstract void onStatusCame(XDocument xDoc);


        /// <summary>
        /// Posts the parameters to the url after AddRnd and FormatUrl. A not_in_trade reply goes to
        /// close handling instead of the callback. Any other reply reaches the callback only if
        /// NoXmlError passes. Request failures only log.
        /// </summary>
        protected void queryXml(string url, IEnumerable<KeyValuePair<string, object>> @params, Action<XDocument> callback)
        {
            void onError(Exception ex)
            {
                Debug.LogError($"TradelikeModel: XML document  failed to load, sorry. {ex.Message}");
            }
            void onAnswer(string answer)
            {
                // Parse throws on text that is not well-formed XML, before either check runs.
                var xDoc = XDocument.Parse(answer);

                // The check runs on the raw text, so it matches only this exact form, including
                // the space before the slash.
                if (answer.Contains("<root error=\"not_in_trade\" />"))
                    invokeTradeliningClose();
                else if (xDoc.NoXmlError(true))
                    callback?.Invoke(xDoc);
            }

            _httpServer
                .PostRequestStringObservable(url.AddRnd().FormatUrl(), @params)
                .Subscribe(onAnswer, onError);
        }

        /// <summary>
        /// Sends the opposite of the readiness known locally: ready when _weAreReady is false,
        /// not_ready when it is true. The reply restarts polling.
        /// </summary>
        internal void SwitchReadiness(Unit unit) => queryXml(_url, NetworkExtensions.NewParameters()
            .AddFlTimeStamp()
            .AddParam("t", _weAreReady.Value ? "not_ready" : "ready"), updateDataQueueless);

        /// <summary>
        /// Confirm and cancel replies both go to close handling rather than to a status refresh.
        /// </summary>
        internal void Confirm(Unit unit) => queryXml(_url, NetworkExtensions.NewParameters()
            .AddFlTimeStamp()
            .AddParam("t", "confirm"), invokeTradeliningClose);

        internal void Cancel(Unit unit) => queryXml(_url, NetworkExtensions.NewParameters()
            .AddFlTimeStamp()
            .AddParam("t", "cancel"), invokeTradeliningClose);

        /// <summary>
        /// The reply goes straight to the callback, and polling is not restarted.
        /// </summary>
        internal void SetMoney(int amount, Action<XDocument> callback) => queryXml(_url, NetworkExtensions.NewParameters()
            .AddFlTimeStamp()
            .AddParam("t", "set_money")
            .AddParam("amount", amount), callback);

        private void invokeTradeliningClose(XDocument answer = null)
        {
            Debug.Log("Закрываем Tradelike UI");

            // The checker is resolved on every call, not cached.
            var checker = _convergence.Value.Ask<Prividex.Code.Common.Interfaces.GameState.IGameStateChangeChecker>();
            checker.CheckGameStateChange();
        }
    }
}

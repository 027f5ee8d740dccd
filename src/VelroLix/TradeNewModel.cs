/*
 * Turns each trade status XML answer into reactive state for both sides of a trade, then fetches
 * and publishes the item models each side has put up. onStatusCame deserializes the status,
 * updates the readiness, user, state and money values, and, unless the opponent canceled, sends
 * one items query per side. Each answer reaches onItemsCame tagged with its side; it builds item
 * models, takes their amounts from that side's current TradeUser and publishes them on OurItems or
 * TheirItems. The first accepted answer for our side also subtracts the offered amounts from the
 * inventory, and emptied stacks are reported on ItemsRemovedFromInventory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using VelroLix.XmlModels.Trade;
using UniRx;
using UnityEngine;
using Item = VelroLix.XmlModels.Trade.Item;
using User = VelroLix.XmlModels.Trade.User;

namespace VelroLix
{
    public class TradeNewModel : TradelikeModel
    {
        public IObservable<TradeStatus> TradeStatuses { get { return _tradeStatuses; } }
        public IObservable<TradeUser> We { get { return _we; } }
        public IObservable<TradeUser> NotWe { get { return _notWe; } }
        /// <summary>
        /// Backed by _confirmButtonEnabled, which is true only when our status is IsReadyForDeal1
        /// and theirs is IsReadyForDeal2.
        /// </summary>
        public override IObservable<bool> ConfirmationAwaiting { get { return _confirmButtonEnabled; } }

        private ReactiveProperty<TradeStatus> _tradeStatuses = new ReactiveProperty<TradeStatus>();
        private ReactiveProperty<TradeUser> _we = new ReactiveProperty<TradeUser>();
        private ReactiveProperty<bool> _confirmButtonEnabled = new ReactiveProperty<bool>();
        private ReactiveProperty<TradeUser> _notWe = new ReactiveProperty<TradeUser>();
        /// <summary>
        /// Set the first time the inventory subtraction runs; once it is non-null, later answers
        /// for our side never start the subtraction again.
        /// </summary>
        private List<IItemModel> _allInventoryItems;
        /// <summary>
        /// Non-null only while waiting for a non-null inventory model, which also keeps a second
        /// wait from being started.
        /// </summary>
        private IDisposable _inventoryModelCT;



        /// <summary>
        /// Money and tax displays for each side, refreshed from the TradeUser values on every
        /// status answer.
        /// </summary>
        [SerializeField]
        private TradelikeUserMoneyModel _ourMoneyModel;
        [SerializeField]
        private TradelikeUserMoneyModel _theirMoneyModel;
        [SerializeField]
        private TradelikeUserMoneyModel _ourTaxModel;
        [SerializeField]
        private TradelikeUserMoneyModel _theirTaxModel;
        
        /// <summary>
        /// Order matters here. The readiness flags and the three user properties are set before the
        /// item queries go out, because onItemsCame reads _we and _notWe when the answers arrive.
        /// </summary>
        protected override void onStatusCame(System.Xml.Linq.XDocument xDoc)
        {
            // TradeStatus sorts the two raw users into We and NotWe by their Type, so nothing
            // below depends on the raw user order.
            Root deserialized = xDoc.Deserialize<Root>();
            TradeStatus newStatus = new TradeStatus(deserialized);
            CurrentWalletMoneyAmount = newStatus.We.Money;
            // Either of the two ready statuses sets a side's readiness flag.
            _weAreReady.Value = newStatus.We.Status == TradelikeUserStatus.IsReadyForDeal1 ||
                                newStatus.We.Status == TradelikeUserStatus.IsReadyForDeal2;
            _theyAreReady.Value = newStatus.NotWe.Status == TradelikeUserStatus.IsReadyForDeal1 ||
                                  newStatus.NotWe.Status == TradelikeUserStatus.IsReadyForDeal2;
            _tradeStatuses.Value = newStatus;
            _we.Value = newStatus.We;
            _notWe.Value = newStatus.NotWe;
            _currentState.Value = newStatus.Status;

            _ourMoneyModel.SetMoney(_we.Value.Money);
            _ourTaxModel.SetMoney(_we.Value.Tax);
            _theirMoneyModel.SetMoney(_notWe.Value.Money);
            _theirTaxModel.SetMoney(_notWe.Value.Tax);

            // Once the opponent has canceled, no item queries go out, so the item streams keep
            // their last published arrays.
            if (newStatus.Status != TradelikeWindowState.OpponentCanceledTheTradelike)
            {
                // art_arr is that side's comma-joined item ids, for example items 5 and 12 give
                // 5,12. The callback tags the answer with its side, so onItemsCame knows whose
                // TradeUser to read.
                queryXml(
                    _url,
                    NetworkExtensions.NewParameters()
                        .AddFlTimeStamp()
                        .AddParam("t", "items")
                        .AddParam("sender", 1)
                        .AddParam("art_arr", newStatus.We.GetArtArr()),
                    answer => onItemsCame(answer, TradeUserType.We));

                queryXml(
                    _url,
                    NetworkExtensions.NewParameters()
                        .AddFlTimeStamp()
                        .AddParam("t", "items")
                        .AddParam("sender", 0)
                        .AddParam("art_arr", newStatus.NotWe.GetArtArr()),
                    answer => onItemsCame(answer, TradeUserType.NotWe));
            }

            // Unlike the readiness flags, this needs the exact pair of our IsReadyForDeal1 and
            // their IsReadyForDeal2; both sides at IsReadyForDeal1 keeps it false.
            _confirmButtonEnabled.Value = newStatus.We.Status == TradelikeUserStatus.IsReadyForDeal1 &&
                                          newStatus.NotWe.Status == TradelikeUserStatus.IsReadyForDeal2;
        }

        private void onItemsCame(System.Xml.Linq.XDocument answer, TradeUserType whos)
        {
            // Each item element is deserialized into FullItemData and copied into a fresh factory
            // model, keeping the answer's element order.
            var xItemsArr = answer.Root.Elements("item").ToArray();
            var itemModels = new IItemModel[xItemsArr.Length];
            for (int i = 0; i < itemModels.Length; i++)
            {
                var xItem = xItemsArr[i];
                var itemData = (FullItemData)_itemsSerializer.Deserialize(xItem.CreateReader());
                var itemModel = _itemModelsFactory.ProduceEmptyModel();
                itemModel.PopulateFromFullData(itemData);
                itemModels[i] = itemModel;
            }

            // Amounts come from the side's latest TradeUser rather than from the item data.
            TradeUser tu = whos == TradeUserType.We ? _we.Value : _notWe.Value;
            // A side with null Items counts as having none, so any answer carrying items for it is
            // dropped at its first item.
            var tradeItems = tu.Items ?? new TradeUserItem[0];
            for (int i = 0; i < itemModels.Length; i++)
            {
                var itemModel = itemModels[i];
                // An answer holding an item id that is missing from the side's current Items is
                // outdated; it is dropped and the answer to the newer status publishes this side.
                var tradeItem = tradeItems.Where(tui => tui.Id == itemModel.Id).ToArray();
                if (tradeItem.Length == 0)
                    return;
                itemModel.Amount = tradeItem[0].Amount;
            }

            // The subtraction is set up only for our side, and only when it has neither run yet
            // nor is already waiting.
            if (whos == TradeUserType.We && _allInventoryItems == null && _inventoryModelCT == null)
            {
                // ObserveEveryValueChanged checks the provider's inventory model every frame; the
                // first non-null model triggers the subtraction.
                _inventoryModelCT = _convergence.Value.Ask<IInventoryModelProvider>().GetInventoryModel()
                    .ObserveEveryValueChanged(i => i)
                    .Where(i => i != null)
                    .Subscribe(im =>
                    {
                        Action<IInventoryModel> remover = inventoryModel =>
                        {
                            _allInventoryItems = inventoryModel.GetAllItems();
                            var itemsToRemove = new List<IItemModel>();
                            _allInventoryItems.ForEach(inventoryItemModel =>
                            {
                                // A stack with the same id loses the offered amount: a stack of 5
                                // with 2 offered keeps 3, while 5 offered leaves 0 and queues the
                                // stack for removal.
                                var its = itemModels.Where(model => inventoryItemModel.Id == model.Id);
                                if (its.Any())
                                {
                                    inventoryItemModel.Amount -= its.First().Amount;
                                    if (inventoryItemModel.Amount == 0)
                                        itemsToRemove.Add(inventoryItemModel);
                                }
                            });
                            
                            // Removal waits until the ForEach pass is over, so the inventory is
                            // not changed while _allInventoryItems is being walked.
                            for (int i = 0; i < itemsToRemove.Count; i++)
                            {
                                inventoryModel.RemoveItem(itemsToRemove[i]);
                                (ItemsRemovedFromInventory as Subject<IItemModel>).OnNext(itemsToRemove[i]);
                            }
                        };
                        // If the inventory is not fully loaded yet, subtraction waits for
                        // OnFullDataChange, whose handler removes itself on its first call.
                        if(im.FullDataSet)
                            remover(im);
                        else
                        {
                            void onFullData()
                            {
                                im.OnFullDataChange -= onFullData;
                                remover(im);
                            }
                            im.OnFullDataChange += onFullData;
                        }
                        // Observation stops after the first non-null model, so the subtraction
                        // runs at most once per wait.
                        _inventoryModelCT?.Dispose();
                        _inventoryModelCT = null;
                    });
                // If the callback ran inside Subscribe, _inventoryModelCT was still null there, so
                // the handle returned afterward is disposed here once the subtraction is known to
                // have run.
                if (_allInventoryItems != null)
                {
                    _inventoryModelCT?.Dispose();
                    _inventoryModelCT = null;
                }
            }
            
            switch (whos)
            {
                case TradeUserType.We:
                    (OurItems as Subject<IItemModel[]>).OnNext(itemModels);
                    break;
                case TradeUserType.NotWe:
                    (TheirItems as Subject<IItemModel[]>).OnNext(itemModels);
                    break;
            }
        }
    }

    [System.Serializable]
    public struct TradeStatus
    {
        public int TradeId;
        public TradelikeWindowState Status;
        public int Money;
        public TradeUser We;
        public TradeUser NotWe;
        
        public TradeStatus(Root rawModel)
        {
            this = default(TradeStatus);
            TradeId = rawModel.Id.ToInt32();
            Status = (TradelikeWindowState)rawModel.Status.ToInt32();
            Money = rawModel.Money.ToInt32();
            var user1 = new TradeUser(rawModel.User[0]);
            var user2 = new TradeUser(rawModel.User[1]);
            // The user whose Type is We becomes We and the other becomes NotWe; user1 NotWe and
            // user2 We give We = user2 and NotWe = user1.
            We = user1.Type == TradeUserType.We ? user1 : user2;
            NotWe = user2.Type == TradeUserType.We ? user1 : user2;
        }
    }

    [System.Serializable]
    public struct TradeUser
    {
        public int UserId;
        public string Name;
        public TradeUserItem[] Items;
        public TradeUserType Type;
        public TradelikeUserStatus Status;
        public int Money;
        public int Tax;

        public TradeUser(User user)
        {
            // Items stays unassigned when the raw user has no items, so starting from default
            // leaves it null and meets the rule that a struct constructor assigns every field.
            this = default(TradeUser);
            UserId = user.Id.ToInt32();
            Name = user.Nick;
            Money = user.Money.ToInt32();
            Tax = user.Tax.ToInt32();
            Type = (TradeUserType)user.Sender.ToInt32();
            Status = (TradelikeUserStatus) user.Status.ToInt32();
            if (user.Item != null)
            {
                Items = new TradeUserItem[user.Item.Count];
                for (var i = 0; i < Items.Length; i++)
                    Items[i] = new TradeUserItem(user.Item[i]);
            }
        }

        /// <summary>
        /// Builds the art_arr value in Items order with commas only between ids; with null Items
        /// nothing is appended.
        /// </summary>
        internal object GetArtArr()
        {
            var sb = new System.Text.StringBuilder();
            if (Items == null)
                return sb.ToString();
            for (int i = 0; i < Items.Length; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append(Items[i].Id);
            }
            return sb.ToString();
        }
    }

    [System.Serializable]
    public struct TradeUserItem
    {
        public int Id;
        public int Amount;

        public TradeUserItem(Item item)
        {
            this = default(TradeUserItem);
            Id = item.Id.ToInt32();
            Amount = item.Amount.ToInt32();
        }
    }
}

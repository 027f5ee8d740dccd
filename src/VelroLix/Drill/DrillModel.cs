/*
 * Turns each drilling status XML into a DrillStatusModel and pushes its values into reactive
 * properties and the two money models. It then fetches full item data for the items on the table
 * and reconciles that data with the items already shown. Processing waits until the hero id is
 * nonzero, so a status that arrives before the id is known is handled once the id is set. Two item
 * queries are sent for each status, and only after both answers arrive is the combined list diffed
 * against _showedItems. That diff raises ItemRemoved and ItemAdded and moves matching items out
 * of, or back into, the inventory model. _showedItems and _itemsRemovedFromInventory persist
 * across statuses and hold the reconciliation state.
 */
namespace VelroLix.Drill
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Xml.Linq;

    using UnityEngine;
    using UniRx;
    using com.rensavik.Unity.Convergence.Abstractions;
    using Prividex.Code.Common.EnumsAndConstants.Inventory;
    using Prividex.Code.Common.Data.Item;
    using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
    using Prividex.Code.Modules.UI.Inventory.Abstractions;
    
    /// <summary>
    /// Drilling window model built on the trade-like base, which supplies the ready and state
    /// properties it fills.
    /// </summary>
    public class DrillModel : TradelikeModel
    {
        /// <summary>
        /// Emits each newly shown item with a flag that is true when its id matches our own item or
        /// one of our drills.
        /// </summary>
        public IObservable<(IItemModel, bool)> ItemAdded => _itemAdded;
        public IObservable<IItemModel> ItemRemoved => _itemRemoved;
        public IObservable<DrillStatusModel> Statuses => _statuses;
        /// <summary>
        /// True only while we are the contractor and both users are past the cancel-ready status.
        /// </summary>
        public override IObservable<bool> ConfirmationAwaiting => _confirmationAwaiting;
        /// <summary>
        /// True whenever we are the client user.
        /// </summary>
        public IObservable<bool> MoneyAwaiting => _moneyAwaiting;
        
        [SerializeField]
        private IntValue _heroId;
        [SerializeField]
        private TradelikeUserMoneyModel _moneyModel;
        [SerializeField]
        private TradelikeUserMoneyModel _taxModel;
        
        private Subject<(IItemModel model, bool isMine)> _itemAdded = new Subject<(IItemModel, bool)>();
        private Subject<IItemModel> _itemRemoved = new Subject<IItemModel>();
        private ReactiveProperty<DrillStatusModel> _statuses = new ReactiveProperty<DrillStatusModel>();
        private ReactiveProperty<bool> _confirmationAwaiting = new ReactiveProperty<bool>();
        private ReactiveProperty<bool> _moneyAwaiting = new ReactiveProperty<bool>();
        /// <summary>
        /// Inventory items taken out of the inventory model because they appeared on the table;
        /// they are put back when that id stops being reported.
        /// </summary>
        private List<IItemModel> _itemsRemovedFromInventory = new List<IItemModel>();
        /// <summary>
        /// Items already announced through ItemAdded and not yet through ItemRemoved; each new
        /// answer is diffed against this list by id.
        /// </summary>
        private List<IItemModel> _showedItems = new List<IItemModel>();
        
        protected override void onStatusCame(XDocument xDoc)
        {
            // A hero id of zero is treated as not yet known.
            if (_heroId.Value != 0)
            {
                deserializeAndSet(); 
            }
            else
            {
                // ObserveEveryValueChanged polls every frame; Take(1) makes the captured status
                // run exactly once, on the first nonzero id.
                _heroId.ObserveEveryValueChanged(v => v.Value).Where(v => v != 0).Take(1).Subscribe(a => deserializeAndSet());
            }

            void deserializeAndSet()
            {
                var raw = xDoc.Deserialize<VelroLix.XmlModels.Drill.Root>();
                var status = new DrillStatusModel(raw, _heroId.Value);
                // Relies on the enum ordering of TradelikeUserStatus: both users must rank above
                // IsReadyForDealCancel.
                _confirmationAwaiting.Value = _heroId.Value == status.ContractorUser.Id && status.ClientUser.Status > TradelikeUserStatus.IsReadyForDealCancel && status.ContractorUser.Status > TradelikeUserStatus.IsReadyForDealCancel;
                _moneyAwaiting.Value = _heroId.Value == status.ClientUser.Id;
                CurrentWalletMoneyAmount = status.We.Money;
                // Either of the two ready values counts as ready for both sides.
                _weAreReady.Value = status.We.Status == TradelikeUserStatus.IsReadyForDeal1 || status.We.Status == TradelikeUserStatus.IsReadyForDeal2;
                _theyAreReady.Value = status.NotWe.Status == TradelikeUserStatus.IsReadyForDeal1 || status.NotWe.Status == TradelikeUserStatus.IsReadyForDeal2;
                _bothAreReady.Value = _weAreReady.Value && _theyAreReady.Value;
                // Money and tax both come from the client user, whichever side we are on.
                _moneyModel.SetMoney(status.ClientUser.Money);
                _taxModel.SetMoney(status.ClientUser.Tax);
                _statuses.Value = status;
                _currentState.Value = status.State;
                // On an opponent cancel the state is published but no item queries are sent, so
                // shown items are left as they are.
                if (status.State == TradelikeWindowState.OpponentCanceledTheTradelike) return;
                // Builds a comma-separated id list from the client's item id followed by the
                // client's drill ids, for example item 5 with drills 7 and 9 gives "5,7,9". With
                // no item and no drills the list is empty.
                var sb = new System.Text.StringBuilder();
                if (status.ClientUser.Item != null) sb.Append(status.ClientUser.Item.Id);
                if (status.ClientUser.Drills != null && status.ClientUser.Drills.Length > 0)
                {
                    if(sb.Length > 0)sb.Append(',');
                    for (int i = 0; i < status.ClientUser.Drills.Length; i++)
                    {
                        sb.Append(status.ClientUser.Drills[i].Id);
                        if(i < status.ClientUser.Drills.Length - 1)sb.Append(',');
                    }
                }

                var weAreContractor = sb.ToString();
                
                // Reuses the builder for the second list, which starts with the client's item id
                // again and then adds the contractor's drill ids.
                sb.Clear();
                if (status.ClientUser.Item != null) sb.Append(status.ClientUser.Item.Id);
                if (status.ContractorUser.Drills != null && status.ContractorUser.Drills.Length > 0)
                {
                     if (sb.Length > 0) sb.Append(',');
                    for (int i = 0; i < status.ContractorUser.Drills.Length; i++)
                    {
                        sb.Append(status.ContractorUser.Drills[i].Id);
                        if(i < status.ContractorUser.Drills.Length-1)sb.Append(',');
                    }
                }
                var weAreClient = sb.ToString();
                sb.Clear();
                
                // Both answers append their item elements here, and the counter tells when both
                // have arrived, in either order.
                var xElements = new List<XElement>();
                int numberOfAnswers = 0;
                void onAnswer(XDocument answer, bool isContractor)
                {
                    xElements.AddRange(answer.Root.Elements("item"));
                    numberOfAnswers++;
                    // Reconciliation runs only on the second answer; any later answer leaves the
                    // counter past 2 and does nothing.
                    if (numberOfAnswers != 2) return;
                    // Polls the provider each frame until it returns a non-null inventory model,
                    // then runs once with it.
                    _convergence.Value.Ask<IInventoryModelProvider>().ObserveEveryValueChanged(i => i.GetInventoryModel()).Where(i => i != null).Take(1).Subscribe(im =>
                    {
                        void remover(IInventoryModel inventoryModel)
                        {
                            var itemModelsCame = new List<IItemModel>();
                            // Deserializes every element into a fresh item model and keeps only
                            // the first model per id, so an item present in both answers counts
                            // once.
                            for(int i = 0; i < xElements.Count; i++)
                            {
                                var fullItemData = (FullItemData)_itemsSerializer.Deserialize(xElements[i].CreateReader());
                                var model = _itemModelsFactory.ProduceEmptyModel();
                                model.PopulateFromFullData(fullItemData);
                                if (itemModelsCame.Where(m => m.Id == model.Id).Any())
                                {
                                    continue;
                                }
                                else
                                {
                                    itemModelsCame.Add(model);
                                }
                            }
                            // Snapshot of the inventory taken before any items are removed below.
                            var inventoryItems = inventoryModel.GetAllItems();
                            var newItems = new List<IItemModel>();
                            // New items are the ids that came but are not shown yet, and obsolete
                            // items are the ids shown but no longer present. For example, shown
                            // {1,2} with {2,3} arriving gives new {3} and obsolete {1}.
                            for (int i = 0; i < itemModelsCame.Count; i++)
                            {
                                if(!_showedItems.Where(it => it.Id == itemModelsCame[i].Id).Any())
                                    newItems.Add(itemModelsCame[i]);
                            }
                            var obsoleteItems = new List<IItemModel>();
                            for (int i = 0; i < _showedItems.Count; i++)
                            {
                                if (!itemModelsCame.Where(it => it.Id == _showedItems[i].Id).Any())
                                {
                                    obsoleteItems.Add(_showedItems[i]);
                                }
                            }

                            // Every earlier-removed inventory item with the obsolete id is added
                            // back, but only the first match is dropped from the removed list.
                            // ItemRemoved fires whether or not anything was restored.
                            for (int i = 0; i < obsoleteItems.Count; i++)
                            {
                                var s = _itemsRemovedFromInventory.Where(it => it.Id == obsoleteItems[i].Id);
                                if (s.Any())
                                {
                                    inventoryModel.AddItems(s.ToList());
                                    _itemsRemovedFromInventory.Remove(s.First());
                                }
                                _itemRemoved.OnNext(obsoleteItems[i]);
                                _showedItems.Remove(obsoleteItems[i]);
                            }

                            for (int i = 0; i < newItems.Count; i++)
                            {
                                var currentNewItem = newItems[i];
                                // The ownership flag is computed from We, so the presenter can
                                // attach click handling only to our own items.
                                _itemAdded.OnNext((currentNewItem, (status.We.Item != null && status.We.Item.Id == currentNewItem.Id) || (status.We.Drills != null && status.We.Drills.Where(d => d.Id == currentNewItem.Id).Any())));
                                _showedItems.Add(currentNewItem);
                                Debug.Log($"currentNewItem = {currentNewItem.Id}");
                                // Every inventory item with the new item's id is taken out of the
                                // inventory model and remembered so it can be restored later.
                                for (int k = 0; k < inventoryItems.Count; k++)
                                {
                                    var inventoryItem = inventoryItems[k];
                                    Debug.Log($"inventoryItem = {inventoryItem.Id}");
                                    if(inventoryItem.Id == currentNewItem.Id)
                                    {
                                        inventoryModel.RemoveItem(inventoryItem);
                                        _itemsRemovedFromInventory.Add(inventoryItem);
                                    }
                                }
                            }
                        }

                        // If the inventory's primary data is not set yet, reconciliation is
                        // deferred until the OnPrimaryDataSet event fires.
                        if (im.IsPrimaryDataSet) remover(im);
                        else im.OnPrimaryDataSet += () => remover(im);
                    });
                }
                // Both queries go to the same URL with the same shape and differ only in the
                // sender value and id list; each answer goes to onAnswer.
                queryXml(_url,
                    NetworkExtensions.NewParameters()
                        .AddFlTimeStamp()
                        .AddParam("t", "items")
                        .AddParam("sender", 0)
                        .AddParam("art_arr", weAreContractor),
                    (XDocument answer) => onAnswer(answer, false));
                queryXml(_url,
                    NetworkExtensions.NewParameters()
                        .AddFlTimeStamp()
                        .AddParam("t", "items")
                        .AddParam("sender", 1)
                        .AddParam("art_arr", weAreClient),
                    (XDocument answer) => onAnswer(answer, true));
            }
        }
    }
}

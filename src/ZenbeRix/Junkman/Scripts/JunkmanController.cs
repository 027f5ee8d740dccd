/*
 * Runs a screen that sells items back to the game. Start deserializes the game model, then takes
 * the description text and the sell URL from it. Only after that does UpdateView fill the labels
 * and subscribe to inventory clicks. A click moves a chosen amount between the inventory model and
 * the trade list: inventory to list in OnItemAddAmountSelected, list to inventory in
 * OnItemRemoveAmountSelected. Each move lays out the rows again and posts ids and counts to the
 * server for a new price. _addedItemModels and _addedItems hold matching entries, paired by item
 * Id. Selling posts the last quoted price with the same ids and counts, then refreshes the player
 * model.
 */
using System.Collections.Generic;
using System.Linq;
using ZenbeRix.Common.Universal;
using ZenbeRix.ItemCount.Scripts;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.Networking;
using EnumsAndConstants = Prividex.Code.Common.EnumsAndConstants;

namespace ZenbeRix.Junkman.Scripts
{
    public partial class JunkmanController : MonoBehaviour, ICloseCallUiResponder
    {
        [SerializeField] private JunkmanBindings _bindings;

        private IInventoryModelProvider _inventoryModelProvider;
        private IItemContextButtonClickNotifier _itemContextButtonClickNotifier;
        private LocalPool<Transform> _itemRowsPool;
        /// <summary>
        /// Trade-list models. An item Id appears here at most once, because added amounts are
        /// merged into an existing entry with the same Id.
        /// </summary>
        private readonly List<IItemModel> _addedItemModels = new List<IItemModel>();
        private readonly List<IItem> _addedItems = new List<IItem>();
        /// <summary>
        /// Last price returned by the server. It is kept when a price request returns an error, and
        /// it is sent back unchanged when the player sells.
        /// </summary>
        private long _currentTradePrice;

        private string _commonDescriptions;
        private string _sellUrl;


        #region Init

        private void Start()
        {
            _inventoryModelProvider = _bindings.Inventory.GetInventoryModelProvider();
            _itemContextButtonClickNotifier = _bindings.Inventory as IItemContextButtonClickNotifier;
            // The row pool starts with one row showing, so OnItemAddAmountSelected can produce the
            // first item under BusyList[0].
            _itemRowsPool = new LocalPool<Transform>(_bindings.RowItemsPrototype, _bindings.TillEightItemsGroup);
            _itemRowsPool.SetShowingAmount(1);

            // The callback runs when deserialization finishes. Until then _commonDescriptions and
            // _sellUrl are null, and no click handlers are attached.
            XmlSerialization.DeserializeAsync<GameModelRoot>(
                Shortcuts.GameModelProvider.GetGameModel().RawData.Root, OnGameModelDeserializeComplete);
        }


        private void OnDestroy()
        {
            _itemContextButtonClickNotifier.OnItemContextButtonClick -= OnInventoryItemClick;
        }


        private void OnGameModelDeserializeComplete(GameModelRoot data)
        {
            // First throws InvalidOperationException if no param has this name, so both named
            // params must be present in the game model.
            _commonDescriptions = data.LeftFrame.Fv.Params.Where(p => p.Name == "AvatarLnk_autobuy").First().Value;
            _sellUrl = data.LeftFrame.Fv.Params.Where(p => p.Name == "ActionLnk_autobuy").First().Value;
            // The link is stored escaped. It is unescaped here because it becomes the POST target
            // in OnSellButtonClicked.
            _sellUrl = UnityWebRequest.UnEscapeURL(_sellUrl);

            UpdateView();
        }

        #endregion

        #region ClosingCall

        public void RespondToCloseCall()
        {
            LoadingUtils.SendExit<ErrorRoot>(OnExitSent);
        }

        #endregion

        #region View

        private void UpdateView()
        {
            // Any race other than Dwarf counts as human. Only Dwarf gets the gnome title and the
            // gnome icon.
            bool isHuman = Shortcuts.CurrentPlayer.GetPlayerModel().Race != EnumsAndConstants.Races.Dwarf;

            _bindings.TitleLabel.text = Shortcuts.Localization.GetLocalizedString(
                isHuman ? "building.junkman_title_human" : "building.junkman_title_gnome");
            
            // Takes the third field of the pipe-separated text. For "a|b|c" the label shows "c".
            // Text with fewer than three fields throws IndexOutOfRangeException.
            _bindings.Description1Label.text = _commonDescriptions.Split('|')[2];
            _bindings.Description2Label.text = Shortcuts.Localization.GetLocalizedString("formManager.trader_help");

            _bindings.HumanIcon.SetActive(isHuman);
            _bindings.GnomeIcon.SetActive(!isHuman);

            _bindings.MoneyViewLabel.text = Shortcuts.Localization.GetLocalizedString("building.summ_sell");
            _bindings.SellButtonLabel.text = Shortcuts.Localization.GetLocalizedString("building.sell");

            _bindings.SellButton.onClick.AddListener(OnSellButtonClicked);
            _itemContextButtonClickNotifier.OnItemContextButtonClick += OnInventoryItemClick;

            ResetViewValues();
        }


        /// <summary>
        /// A stack larger than one opens the count window, which calls back with the original model
        /// and a model holding the chosen amount. A single item skips the window and passes the
        /// same model twice, so the whole item moves.
        /// </summary>
        private void OnInventoryItemClick(IItem item)
        {
            if (item.Model.Amount > 1)
            {
                IItemCountWindow itemCountWindow = Shortcuts.UIManager.OpenArbitraryUi(Uis.ItemCountWindow)
                    .GetComponent<IItemCountWindow>();

                itemCountWindow.Set(Shortcuts.Localization.GetLocalizedString("shop.items_count"),
                    OnItemAddAmountSelected);

                itemCountWindow.SetItem(item.Model, false);
            }
            else
            {
                OnItemAddAmountSelected(item.Model, item.Model);
            }
        }


        /// <summary>
        /// When the whole stack is chosen it leaves the inventory; otherwise only the chosen amount
        /// is taken off. Example: a stack of 10 with 3 chosen leaves 7 in the inventory and adds 3
        /// to the trade list.
        /// </summary>
        private void OnItemAddAmountSelected(IItemModel originalModel, IItemModel selectedModel)
        {
            if (originalModel.Amount == selectedModel.Amount)
            {
                _inventoryModelProvider.GetInventoryModel().RemoveItem(originalModel);
            }
            else
            {
                originalModel.Amount -= selectedModel.Amount;
            }


            // Merging by Id keeps one view item per Id. A new Id uses selectedModel itself as the
            // trade entry, and its click moves it back.
            IItemModel targetModel = _addedItemModels.Find(model => model.Id == originalModel.Id);

            if (targetModel != null)
            {
                targetModel.Amount += selectedModel.Amount;
            }
            else
            {
                _addedItemModels.Add(selectedModel);
                IItem addedItem = Shortcuts.ItemsFactory.ProduceRegularItemFromPool(selectedModel, _itemRowsPool.BusyList[0]);
                addedItem.ContextButtonClickNotifier.OnItemContextButtonClick += OnTradeItemClick;
                _addedItems.Add(addedItem);
            }

            _bindings.SellButton.interactable = _addedItemModels.Count > 0;
            UpdateItems();
            UpdatePrice();
            // After a 0.1-second pause the grid scrollbar is set to 0.
            StartCoroutine(CoroutineUtils.CreatePause(0.1f, () => _bindings.GridItemsScrollbar.value = 0f));
        }


        private void OnTradeItemClick(IItem item)
        {
            if (item.Model.Amount > 1)
            {
                IItemCountWindow itemCountWindow = Shortcuts.UIManager.OpenArbitraryUi(Uis.ItemCountWindow)
                    .GetComponent<IItemCountWindow>();

                itemCountWindow.Set(Shortcuts.Localization.GetLocalizedString("shop.items_count"),
                    OnItemRemoveAmountSelected);

                itemCountWindow.SetItem(item.Model, false);
            }
            else
            {
                OnItemRemoveAmountSelected(item.Model, item.Model);
            }
        }


        /// <summary>
        /// Mirrors OnItemAddAmountSelected in the other direction. Moving the whole entry also
        /// removes its view item, found by Id, and returns it to the pool.
        /// </summary>
        private void OnItemRemoveAmountSelected(IItemModel originalModel, IItemModel selectedModel)
        {
            if (originalModel.Amount == selectedModel.Amount)
            {
                _addedItemModels.Remove(originalModel);
                IItem itemToReturn = _addedItems.Find(i => i.Model.Id == originalModel.Id);
                Shortcuts.ItemsFactory.ReturnItemToPool(itemToReturn);
                _addedItems.Remove(itemToReturn);
            }
            else
            {
                originalModel.Amount -= selectedModel.Amount;
            }


            // The returned amount is added to an inventory stack with the same Id. If there is
            // none, selectedModel is added as a new inventory item.
            IItemModel targetModel = _inventoryModelProvider.GetInventoryModel().GetAllItems().Find(model => model.Id == originalModel.Id);

            if (targetModel != null)
            {
                targetModel.Amount += selectedModel.Amount;
            }
            else
            {
                _inventoryModelProvider.GetInventoryModel().AddItems(new List<IItemModel>() {selectedModel});
            }

            _bindings.SellButton.interactable = _addedItemModels.Count > 0;
            UpdateItems();
            UpdatePrice();
        }


        private void UpdateItems()
        {
            // Rows of four plus one. For example, 0 items give 1 row, 7 give 2 rows, and 8 give 3
            // rows.
            _itemRowsPool.SetShowingAmount(_addedItems.Count / 4 + 1);

            var hasTillEight = _addedItems.Count < 8;

            // Busy rows and free rows both move to the active container, keeping their pool order
            // at the end.
            foreach (Transform item in _itemRowsPool.BusyList)
            {
                item.SetParent(hasTillEight ? _bindings.TillEightItemsGroup : _bindings.GridItemsContent);
                item.SetAsLastSibling();
            }

            foreach (Transform item in _itemRowsPool.FreeList)
            {
                item.SetParent(hasTillEight ? _bindings.TillEightItemsGroup : _bindings.GridItemsContent);
                item.SetAsLastSibling();
            }

            for (int i = 0; i < _addedItems.Count; i++)
            {
                // Item i goes into row i / 4. For example, item 5 lands in row 1 and item 3 in row
                // 0.
                _addedItems[i].Transform.SetParent(_itemRowsPool.BusyList[i / 4]);
                _addedItems[i].Transform.SetAsLastSibling();
            }
            
            _bindings.TillEightItemsGroup.gameObject.SetActive(hasTillEight);
            _bindings.GridItemsGroup.gameObject.SetActive(!hasTillEight);
        }


        /// <summary>
        /// Sends the current ids and counts. The quoted price arrives later, in OnPriceUpdated.
        /// </summary>
        private void UpdatePrice()
        {
            Dictionary<string, string> postValues = new Dictionary<string, string>();
            postValues.Add("items", GetItemsIdString());
            postValues.Add("counts", GetItemsAmountString());
            LoadingUtils.Post<JunkmanUpdatePriceRoot>("xml/abxml.php", postValues, OnPriceUpdated);
        }


        private void OnPriceUpdated(JunkmanUpdatePriceRoot data)
        {
            // On error the previous price and money display stay as they were.
            if (data.HasError)
            {
                return;
            }

            _currentTradePrice = data.Value;
            // Only the first money value is set; the other three are zero.
            _bindings.MoneyView.UpdateFromValues(_currentTradePrice, 0, 0, 0);
        }


        private void OnSellButtonClicked()
        {
            Dictionary<string, string> postValues = new Dictionary<string, string>();
            postValues.Add("param[price]", _currentTradePrice.ToString());
            postValues.Add("param[items]", GetItemsIdString());
            postValues.Add("param[count]", GetItemsAmountString());
            LoadingUtils.Post<JunkmanSellRoot>(_sellUrl, postValues, OnItemsSold);
        }


        private void OnItemsSold(JunkmanSellRoot data)
        {
            if (data.HasError)
            {
                // The "not_in_trade" error triggers a game state check. Any other error is shown
                // as a message.
                if (data.Error == "not_in_trade")
                {
                    Shortcuts.GameStateChangeChecker.CheckGameStateChange();
                }
                else
                {
                    Shortcuts.MessageDisplay.ShowMessage(data.Error);
                }

                return;
            }

            // After a successful sale the player model is refreshed and the trade view is reset.
            Shortcuts.CurrentPlayerModelUpdater.UpdateCurrentPlayerModel();

            ResetViewValues();
        }


        /// <summary>
        /// Ids follow _addedItemModels order, and GetItemsAmountString uses the same order, so
        /// positions pair up. For example, ids 12 and 40 give "12,40".
        /// </summary>
        private string GetItemsIdString()
        {
            List<long> idList = new List<long>();
            _addedItemModels.ForEach(model => idList.Add(model.Id));
            return string.Join(',', idList);
        }

        private string GetItemsAmountString()
        {
            List<int> amountList = new List<int>();
            // An amount of zero or less is sent as 1. For example, amounts 3 and 0 give "3,1".
            _addedItemModels.ForEach(model => amountList.Add(model.Amount <= 0 ? 1 : model.Amount));
            return string.Join(',', amountList);
        }

        #endregion
    }
}

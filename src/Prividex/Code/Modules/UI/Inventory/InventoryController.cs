/*
 * Drives an inventory screen. It creates an InventoryModel, wires the InventoryView's tab, filter,
 * search, scroll and item events to that model, and loads items through InventoryDataTransceiver.
 * Start seeds the filters from the current toggle states and then loads the primary item list,
 * unless loading on start is disabled; Reload can start that load later. Whenever the set of
 * visible items may change, a coroutine requests full data for visible items that still lack it.
 * Equip, unequip, trash and bank callbacks adjust amounts in place or add and remove models, and
 * an optional check function tags each item as able or unable to use its context action.
 */
using Prividex.Code.Common.EnumsAndConstants.Inventory;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.Inventory;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Interfaces.UI.ItemWorks;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.UI.Inventory
{
    /// <summary>
    /// Awake must run before Start, because Awake creates the model and finds the bindings that
    /// Start and every handler read.
    /// </summary>
    [RequireComponent(typeof(InventoryView))]
    internal class InventoryController : ConvergedMonoBehaviour, IInventoryController, IInventoryReloadResponder, IInventoryModelProvider, IUiCloseHandler,
        IItemEquipResponder, IItemUnequipResponder, IItemTrashingResponder, IInventoryItemClickNotifier,
        IItemDepositToBankChestResponder, IItemWithdrawFromBankChestResponder, IItemDepositToBankSafeResponder, IItemWithdrawFromBankSafeResponder,
        IItemsContextActionSlaveController, IItemContextButtonClickNotifier
    {
        /// <summary>
        /// Optional. When it is left unassigned, Awake hides the sort UI, and long presses are
        /// never marked as used.
        /// </summary>
        [SerializeField] private InventorySort sortController;
        [SerializeField] private GameObject lightInventory;
        [SerializeField] private GameObject darkInventory;
        /// <summary>
        /// Passed to LoadPrimaryDataAsync to choose what the primary load requests, so it must be
        /// set through RequestVariant before loading.
        /// </summary>
        [SerializeField] private InventoryRequestVariants requestItemsFor;
        /// <summary>
        /// When true, Start skips the initial load; Reload clears this flag and loads.
        /// </summary>
        [SerializeField] private bool dontLoadOnStart;
        /// <summary>
        /// When false, HandleItemEquip and HandleItemUnequip return without touching the model.
        /// </summary>
        [SerializeField] private bool respondToEquipmentChanges;
        /// <summary>
        /// Each of these tags is set to true on every item after the primary load and on each clone
        /// added by AddItemClone.
        /// </summary>
        [SerializeField] private List<ItemTags> tagsToAdd;

        private IItemsFactory itemsFactory;
        private InventoryModel inventoryModel;
        private IItemModelsFactory itemModelsFactory;
        private InventoryDataTransceiver dataTransceiver;
        private InventoryView view;
        /// <summary>
        /// Set in OnDestroy. Asynchronous callbacks check it so they neither touch the model nor
        /// start coroutines after the object is gone.
        /// </summary>
        private bool isDestroyed;
        private ItemContextActionCheck itemContextActionCheckFunction;

        private InventoryBindings bindings;
        private long currentPlayerId;

        /// <summary>
        /// Lets Reload tell whether Start has already resolved the services and wired the view.
        /// Before that point, Reload only clears dontLoadOnStart, and Start then performs the load.
        /// </summary>
        private bool started;

        /// <summary>
        /// Sets request variant BEFORE data loading.
        /// </summary>
        public InventoryRequestVariants RequestVariant { get => requestItemsFor; set => requestItemsFor = value; }

        [Obsolete("This is obsolete. Use 'OnItemContextButtonClick' event instead.")]
        public event OnItemClickDelegate OnItemClick;
        public event Action<IItem> OnItemContextButtonClick;

        //################################################    MonoBehaviour methods ######################################

        protected override void Awake()
        {
            base.Awake();

            // InventoryModel is a ScriptableObject, so it is created with CreateInstance. Each
            // controller owns its own instance, and the view and all handlers share it.
            inventoryModel = ScriptableObject.CreateInstance<InventoryModel>();

            view = GetComponent<InventoryView>();
            ISettings settings = Convergence.Ask<ISettings>();

            GameObject customizedInventory = lightInventory;

            // The bindings are read from the lightInventory object, so that object must carry an
            // InventoryBindings component.
            bindings = customizedInventory.GetComponent<InventoryBindings>();

            if (sortController == null)
            {
                bindings.SortRoot.SetActive(false);
            }
        }

        private void Start()
        {
            itemsFactory = Convergence.Ask<IItemsFactory>();
            itemModelsFactory = Convergence.Ask<IItemModelsFactory>();
            dataTransceiver = Convergence.Ask<InventoryDataTransceiver>();
            // The player id is read once here and stamped as UserId on every loaded, cloned or
            // withdrawn item.
            currentPlayerId = Convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel().PlayerId;
            Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();

            // The model starts on the simple-rarity tab; HandleTabChangeByUserInput replaces this
            // tag when the user picks another tab.
            inventoryModel.ActiveTabTag = ItemTags.RARITY_SIMPLE;

            // Add filters.
            inventoryModel.RarityFilterTags = new List<ItemTags>();
            foreach (var toggle in bindings.RarityFilterToggles)
            {
                if (toggle.isOn)
                {
                    var itemTag = toggle.GetComponent<IItemTagImplementation>().ItemTag;
                    inventoryModel.RarityFilterTags.Add(itemTag);
                }
            }

            inventoryModel.MiscellaneousFilterTags = new List<ItemTags>();
            // The expiry and whole-inventory checkboxes map to the EXPIRES and INCLUDE_ALL
            // miscellaneous filter tags.
            if (bindings.ExpiryCheckbox.isOn)
            {
                inventoryModel.MiscellaneousFilterTags.Add(ItemTags.EXPIRES);
            }
            if (bindings.WholeInventoryFilter.isOn)
            {
                inventoryModel.MiscellaneousFilterTags.Add(ItemTags.INCLUDE_ALL);
            }

            inventoryModel.ItemModelsFactory = itemModelsFactory;

            view.SetItemsFactory(itemsFactory);

            view.OnTabActivationByUserInput += HandleTabChangeByUserInput;
            view.OnMiscellaneousFilterChange += HandleMiscellaneousFilterChange;
            view.OnRarityFilterChange += HandleRarityFilterChange;
            view.OnSearchInputValueChange += newValue => inventoryModel.ItemNameFilter = newValue;
            view.OnClearFiltersButtonClick += () => inventoryModel.ClearFilters();
            view.OnScrollChange += HandleScrollChange;
            // Adding or removing items, scrolling, switching tabs and enabling some filters can
            // each bring items without full data into view, so each of these triggers CheckFull.
            view.OnItemsAdded += CheckFull;
            view.OnItemRemoved += CheckFull;
            view.OnItemClick += item => { OnItemClick?.Invoke(item); };
            view.OnItemLongPressPreprocess += PreprocessItemLongPress;
            view.OnItemContextButtonClick += item => { OnItemContextButtonClick?.Invoke(item); };

            view.SetModel(inventoryModel);

            if (!dontLoadOnStart)
            {
                LoadPrimaryData();
            }

            started = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Stops pending supplementary-data coroutines. Callbacks already handed to the data
            // transceiver can still run, which is why they check isDestroyed.
            StopAllCoroutines();
            isDestroyed = true;
        }

        private void PreprocessItemLongPress(PointerEventData pointerEventData, IItem item)
        {
            // If it's sort mode, we halt the event processing.
            if (sortController != null && sortController.IsSortMode)
            {
                pointerEventData.Use();
            }
        }

        private void LoadPrimaryData()
        {
            // This LoadBegin is paired with a LoadEnd in either HandlePrimaryData or HandleError,
            // so each begun load is ended whichever way the request finishes.
            Convergence.Ask<IGlobalPreloader>().LoadBegin();
            dataTransceiver.LoadPrimaryDataAsync(requestItemsFor, HandlePrimaryData, HandleError);
        }
        
        private void HandleError(string error)
        {
            Convergence.Ask<IGlobalPreloader>().LoadEnd();
            Convergence.Ask<IMessageDisplay>().ShowMessage(Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("common.ConnectionError"));
        }
       
        private void HandlePrimaryData(InventoryPrimaryDataRoot primaryData)
        {
            // A local coroutine waits for the model to finish processing the data before it stamps
            // UserId and the extra tags, because the items only exist in the model after that
            // processing.
            IEnumerator HandleProcessedPrimaryData()
            {
                yield return StartCoroutine(inventoryModel.ProcessPrimaryData(primaryData));

                inventoryModel.GetAllItems().ForEach(itemModel =>
                {
                    itemModel.UserId = currentPlayerId;
                    AddAdditionalTagsForItem(itemModel);
                });
            }

            // LoadEnd runs before the isDestroyed check, so the preloader is released even when
            // the controller is already gone.
            Convergence.Ask<IGlobalPreloader>().LoadEnd();

            if (isDestroyed) return;

            StartCoroutine(HandleProcessedPrimaryData());
        }

        private void AddAdditionalTagsForItem(IItemModel itemModel)
        {
            tagsToAdd.ForEach(tag => itemModel.SetTag(tag, true));
        }

        private void HandleScrollChange()
        {
            CheckFull();
        }

        private void HandleRarityFilterChange(ItemTags filterTag, bool isSelected)
        {
            inventoryModel.ChangeRarityFilterActivity(filterTag, isSelected);

            // Only a newly selected rarity filter triggers a supplementary-data check; deselecting
            // one does not.
            if (isSelected)
            {
                CheckFull();
            }
        }

        private void HandleMiscellaneousFilterChange(ItemTags filterTag, bool isSelected)
        {
            inventoryModel.ChangeMiscellaneousFilterActivity(filterTag, isSelected);

            // Among the miscellaneous filters, only switching INCLUDE_ALL on triggers a check.
            if (filterTag == ItemTags.INCLUDE_ALL && isSelected)
            {
                CheckFull();
            }
        }

        private void HandleTabChangeByUserInput(Common.UI.Tabs.Tab activatedTab)
        {
            inventoryModel.ActiveTabTag = activatedTab.GetComponent<IItemTagImplementation>().ItemTag;
            CheckFull();
        }

        private void CheckFull()
        {
            // Each call starts its own coroutine. Duplicate requests for the same item are
            // prevented by the IsSupplementaryDataOnTheWay flag, not by limiting how often this is
            // called.
            StartCoroutine(RequestSupplementaryData());
        }
        
        private IEnumerator RequestSupplementaryData()
        {
            // wait for two frames because otherwise we can miss displaydata change.
            yield return null;
            yield return null;

            var allItems = view.GetVisibleItems().ToList();
            // For example, with five visible items where two are already full and one has a
            // request pending, the remaining two are selected and their ids are sent in one
            // request.
            var relevantItems = allItems.FindAll(item => !item.Model.IsFullDataSet && !item.Model.IsSupplementaryDataOnTheWay);

            if (relevantItems.Any())
            {
                // The flags are set before the request goes out, so a CheckFull coroutine that
                // runs meanwhile skips these items.
                relevantItems.ForEach(item => item.Model.IsSupplementaryDataOnTheWay = true);

                var ids = new List<long>();
                relevantItems.ForEach(item => ids.Add(item.Model.Id));

                var globalPreloader = Convergence.Ask<IGlobalPreloader>();

                globalPreloader.LoadBegin();

                dataTransceiver.LoadFullDataAsync(ItemTags.INCLUDE_ALL, ids, supplementaryData =>
                {
                    globalPreloader.LoadEnd();

                    if (isDestroyed) return;

                    inventoryModel.ProcessFullData(supplementaryData);
                    // Newly completed data can change what the check function returns, so the
                    // context-action tag is recomputed for every item, not just the updated ones.
                    UpdateAllItemsContextActionAvailability();
                },
                error =>
                {
                    globalPreloader.LoadEnd();

                    if (isDestroyed) return;

                    Debug.LogError(error);
                    Convergence.Ask<IMessageDisplay>().ShowMessage("common.ConnectionError");

                    // Snatch back flags.
                    try
                    {
                        // Clearing the flags lets a later CheckFull retry these items.
                        relevantItems.ForEach(item => item.Model.IsSupplementaryDataOnTheWay = false);
                    }
                    catch { }
                });
            }
        }

        //################################################    Realization of interfaces ######################################

        public void HandleUiClose()
        {
            // Cancels any supplementary-data coroutine still waiting out its two frames before the
            // view prepares to close.
            StopAllCoroutines();
            view.PrepareToClose();
        }

        public void HandleItemEquip(IItemModel itemModel, int amount)
        {
            if (isDestroyed) return;
            if (!respondToEquipmentChanges) return;

            var inventoryItemModel = inventoryModel.GetItemWithId(itemModel.Id);

            // For example, holding 5 and equipping 2 leaves 3. Equipping 5 or more removes the
            // item instead of leaving an amount of zero or less.
            if (inventoryItemModel.Amount > amount)
            {
                inventoryItemModel.Amount -= amount;
            }
            else
            {
                inventoryModel.RemoveItem(itemModel);
            }
        }

        public void HandleItemUnequip(IItemModel itemModel, int amount)
        {
            if (isDestroyed) return;
            if (!respondToEquipmentChanges) return;

            var inventoryItemModel = inventoryModel.GetItemWithId(itemModel.Id);

            // If the stack is still in the inventory, its amount grows; otherwise the equipped
            // model is cloned back in.
            if (inventoryItemModel != null)
            {
                inventoryItemModel.Amount += amount;
            }
            else
            {
                AddItemClone(itemModel);
            }
        }

        private void AddItemClone(IItemModel itemModel)
        {
            // The clone gets the extra tags and the current player id, slot 0 and the largest
            // possible SortNumber. Its context-action tag is set before it is inserted into the
            // model.
            var itemModelClone = itemModel.CloneUnmodified();
            AddAdditionalTagsForItem(itemModelClone);
            itemModelClone.UserId = currentPlayerId;
            itemModelClone.SlotNumber = 0;
            itemModelClone.SortNumber = long.MaxValue;

            UpdateOneItemContextActionAvailability(itemModelClone);
            inventoryModel.AddItems(new List<IItemModel> { itemModelClone });
        }

        public void HandleItemTrashing(IItemModel itemModel, int amountChange)
        {
            if (isDestroyed) return;

            var inventoryItemModel = inventoryModel.GetItemWithId(itemModel.Id);

            if (inventoryItemModel == null) return;

            // amountChange is added, so a negative value removes that many items. For example, 3
            // held plus -3 gives 0, which removes the item instead of keeping an empty stack.
            if (inventoryItemModel.Amount + amountChange > 0)
            {
                inventoryItemModel.Amount += amountChange;
            }
            else
            {
                inventoryModel.RemoveItem(inventoryItemModel);
            }
        }

        public void Reload()
        {
            dontLoadOnStart = false;

            // Before Start, the load is left to Start, since the data transceiver has not been
            // resolved yet.
            if (started)
            {
                LoadPrimaryData();
            }
        }

        public IInventoryModel GetInventoryModel()
        {
            return inventoryModel;
        }

        public void HandleItemDepositedToBankChest(IItemModel itemModel, long bankItemId, int amount)
        {
            if (isDestroyed) return;

            ProcessItemDepositToBankChestOrSafe(itemModel, amount);
        }

        public void HandleItemDepositedToBankSafe(IItemModel itemModel, long bankItemId, int amount)
        {
            if (isDestroyed) return;

            ProcessItemDepositToBankChestOrSafe(itemModel, amount);
        }

        private void ProcessItemDepositToBankChestOrSafe(IItemModel itemModel, int amount)
        {
            var inventoryItemModel = inventoryModel.GetItemWithId(itemModel.Id);

            if (inventoryItemModel == null) return;

            // Same rule as equipping: for example, 4 held and 4 deposited removes the item, while
            // 4 held and 1 deposited leaves 3.
            if (inventoryItemModel.Amount > amount)
            {
                inventoryItemModel.Amount -= amount;
            }
            else
            {
                inventoryModel.RemoveItem(itemModel);
            }
        }

        public void HandleItemWithdrawnFromBankChest(IItemModel itemModel, long newItemId, int amount)
        {
            if (isDestroyed) return;

            ProcessItemWithdrawalFromBankChestOrSafe(itemModel, newItemId, amount);
        }

        public void HandleItemWithdrawnFromBankSafe(IItemModel itemModel, long newItemId, int amount)
        {
            if (isDestroyed) return;

            ProcessItemWithdrawalFromBankChestOrSafe(itemModel, newItemId, amount);
        }

        private void ProcessItemWithdrawalFromBankChestOrSafe(IItemModel itemModel, long newItemId, int amount)
        {
            // Looks the item up by newItemId, the id the item carries after withdrawal, not by the
            // bank model's id.
            var inventoryItemModel = inventoryModel.GetItemWithId(newItemId);

            if (inventoryItemModel != null)
            {
                inventoryItemModel.Amount += amount;
            }
            else
            {
                // Builds a fresh model from a copy of the bank item's full data, using the new id
                // and the withdrawn amount. AddItemClone then clones that model again and applies
                // the usual tags, slot and sort defaults.
                var fullData = itemModel.GetFullDataCopy();
                fullData.Id = newItemId;
                fullData.Amount = amount;

                var newItemModel = itemModelsFactory.ProduceEmptyModel();
                newItemModel.PopulateFromFullData(fullData);
                newItemModel.UserId = currentPlayerId;
                AddItemClone(newItemModel);
            }
        }
        
        /// <summary>
        /// Stores the check and immediately retags every loaded item. Items added later are tagged
        /// in AddItemClone or when their full data arrives.
        /// </summary>
        public void SetItemsContextActionCheckFunction(ItemContextActionCheck checkFunction)
        {
            itemContextActionCheckFunction = checkFunction;
            UpdateAllItemsContextActionAvailability();
        }

        private void UpdateAllItemsContextActionAvailability()
        {
            if (inventoryModel != null && itemContextActionCheckFunction != null)
            {
                var allItems = inventoryModel.GetAllItems();
                allItems.ForEach(UpdateOneItemContextActionAvailability);
            }
        }

        private void UpdateOneItemContextActionAvailability(IItemModel itemModel)
        {
            if (itemContextActionCheckFunction != null)
            {
                // The tag is overwritten with the check's result each time, so it can switch both
                // on and off.
                itemModel.SetTag(ItemTags.CAN_USE_CONTEXT_ACTION, itemContextActionCheckFunction(itemModel));
            }
        }

        internal InventoryBindings GetBindings()
        {
            return bindings;
        }
    }
}

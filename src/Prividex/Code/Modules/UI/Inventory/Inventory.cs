/*
 * Drives an inventory panel. It creates an InventoryModel in Awake, wires it to the InventoryView
 * in Start, and loads item data from InventoryDataTransceiver in two stages. Primary data loads on
 * start or on Reload. After that, tab, filter, scroll and item-list changes call CheckFull, which
 * requests full data only for visible items that still lack it. Two flags make these loads run one
 * after another, and the global preloader is told when each request begins and ends. Equip, trash,
 * bank, purchase and new-item callbacks either change item amounts in the model directly or
 * trigger a reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Abstractions.SortableItemsContainer;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Modules.Purchasing.Abstractions;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.UI.Inventory {

	[RequireComponent(typeof(InventoryView))]
	internal class Inventory : AbstractInventory, IInventoryController, IInventoryReloadResponder, 
		IInventoryModelProvider, INewInventoryItemsResponder, IUiCloseHandler,
		IItemEquipResponder, IItemUnequipResponder, IItemTrashingResponder, 
		IItemDepositToBankChestResponder, IItemWithdrawFromBankChestResponder,
		IItemDepositToBankSafeResponder, IItemWithdrawFromBankSafeResponder, 
		IItemsContextActionSlaveController, IItemContextButtonClickNotifier, 
		IPurchaseSuccessResponder {
		/// <summary>
		/// Optional. When it is null the sort root is hidden in Awake, and while its sort mode is
		/// on, item long presses are consumed.
		/// </summary>
		[SerializeField] private AbstractSortableItemsContainer sortableItemsContainer;
		[SerializeField] private GameObject lightInventory;
		[SerializeField] private InventoryRequestVariants requestItemsFor;
		/// <summary>
		/// Reload clears this, so a Reload that arrives before Start still lets Start load.
		/// </summary>
		[SerializeField] private bool dontLoadOnStart;
		[SerializeField] private bool respondToEquipmentChanges;
		/// <summary>
		/// Set on every item produced by primary data and on every clone added through
		/// AddItemClone.
		/// </summary>
		[SerializeField] private List<ItemTags> tagsToAdd;

		private IItemsFactory itemsFactory;
		private InventoryModel inventoryModel;
		private IItemModelsFactory itemModelsFactory;
		private InventoryDataTransceiver dataTransceiver;
		private InventoryView view;
		/// <summary>
		/// Set in OnDestroy; callbacks from requests still in flight check it and stop early.
		/// </summary>
		private bool isDestroyed;
		private ItemContextActionCheck itemContextActionCheckFunction;
		/// <summary>
		/// Created once and reused, so each scroll debounce does not allocate a new wait object.
		/// </summary>
		private WaitForSeconds delayAfterScroll;

		public event Action<IItem> OnItemContextButtonClick;
		/// <summary>
		/// Raised once from Awake for callers that registered through GetInventoryModelWhenReady
		/// before the model existed.
		/// </summary>
		private event Action<IInventoryModel> onInventoryModelCreated;

		private Coroutine scrollChangeCoroutine;
		private INewInventoryItemsMarker newInventoryItemsMarker;
		private InventoryBindings bindings;
		private long currentPlayerId;
		/// <summary>
		/// These two flags queue load coroutines behind one another; each waits while the relevant
		/// flag is set.
		/// </summary>
		private bool isPrimaryDataLoading;
		private bool isFullDataLoading;
		/// <summary>
		/// Set at the end of Start; Reload only starts a load once this is true.
		/// </summary>
		private bool started;

		private Coroutine expiryReloadCoroutine;

		public InventoryRequestVariants RequestVariant { set => requestItemsFor = value; }

		private void Awake() {
			MainConvergenceShortcut.MainConvergence.Register(this);
			delayAfterScroll = new WaitForSeconds(0.5f);
			
			// Created in Awake rather than Start so the model is available to
			// GetInventoryModelWhenReady and GetInventoryModel before this component starts.
			inventoryModel = ScriptableObject.CreateInstance<InventoryModel>();
			view = GetComponent<InventoryView>();

			var inventoryContent = lightInventory;
			bindings = inventoryContent.GetComponent<InventoryBindings>();
			
			if (sortableItemsContainer == null) {
				bindings.SortRoot.SetActive(false);
			}
			
			// Only callbacks that subscribed before this Awake receive the model here.
			onInventoryModelCreated?.Invoke(inventoryModel);
		}

		/// <summary>
		/// Called before Awake, the callback runs when Awake raises the event; called afterwards,
		/// it runs at once. Either way it runs once, and the subscription is never removed.
		/// </summary>
		internal void GetInventoryModelWhenReady(Action<IInventoryModel> callback) {
			onInventoryModelCreated += callback;

			if (inventoryModel != null) {
				callback.Invoke(inventoryModel);
			}
		}

		private void Start() {
			itemsFactory = MainConvergenceShortcut.MainConvergence.Ask<IItemsFactory>();
			itemModelsFactory = MainConvergenceShortcut.MainConvergence.Ask<IItemModelsFactory>();
			dataTransceiver = MainConvergenceShortcut.MainConvergence.Ask<InventoryDataTransceiver>();
			currentPlayerId = MainConvergenceShortcut.MainConvergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel().PlayerId;
			newInventoryItemsMarker = MainConvergenceShortcut.MainConvergence.Ask<INewInventoryItemsMarker>();
			newInventoryItemsMarker.OnChange += OnNewItemsListChange;

			MainConvergenceShortcut.MainConvergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();

			// Every start opens on the TabYourItems tab, whatever tab the view showed before.
			inventoryModel.ActiveTabTag = ItemTags.TabYourItems;

			inventoryModel.RarityFilterTags = new List<ItemTags>();
			// The initial rarity and miscellaneous filters copy whichever toggles are on in the
			// scene, so the model starts in step with the UI.
			foreach (var rarityFilterToggle in bindings.RarityFilterToggles) {
				if (rarityFilterToggle.isOn) {
					var tag = rarityFilterToggle.GetComponent<IItemTagImplementation>().ItemTag;
					inventoryModel.RarityFilterTags.Add(tag);
				}
			}
			
			inventoryModel.MiscellaneousFilterTags = new List<ItemTags>();
			if (bindings.ExpiryCheckbox.isOn) {
				inventoryModel.MiscellaneousFilterTags.Add(ItemTags.Expires);
			}
			if (bindings.WholeInventoryFilter.isOn) {
				inventoryModel.MiscellaneousFilterTags.Add(ItemTags.FilterWholeInventory);
			}
			
			inventoryModel.ItemModelsFactory = itemModelsFactory;
			view.SetItemsFactory(itemsFactory);

			view.OnTabActivationByUserInput += HandleTabChangeByUserInput;
			view.OnMiscellaneousFilterChange += HandleMiscellaneousFilterChange;
			view.OnRarityFilterChange += HandleRarityFilterChange;
			view.OnSearchInputValueChange += (string newValue) => inventoryModel.ItemNameFilter = newValue;
			view.OnClearFiltersButtonClick += () => inventoryModel.ClearFilters();
			view.OnScrollChange += HandleScrollChange;
			view.OnItemsAdded += CheckFull;
			view.OnItemRemoved += CheckFull;
			view.OnItemLongPressPreprocess += PreprocessItemLongPress;
			
			view.OnItemContextButtonClick += (IItem item) => {
				OnItemContextButtonClick?.Invoke(item);
			}; 
			
			// Model-side filter and tab changes also call CheckFull, because they can reveal items
			// whose full data has not been loaded.
			inventoryModel.OnMiscellaneousFilterChange += CheckFull;
			inventoryModel.OnRarityFilterChange += CheckFull;
			inventoryModel.OnActiveTabTagChange += CheckFull;
		
			view.SetModel(inventoryModel);

			if (!dontLoadOnStart) {
				LoadPrimaryData();
			}
			
			started = true;
		}

		private void OnNewItemsListChange() {
			if (isDestroyed) {
				return;
			}
			
			view.UpdateNewItemsTabsMarks();
		}

		private void PreprocessItemLongPress(PointerEventData pointerEventData, IItem item) {
			// Marks the pointer event as used so later handlers can tell it was already handled
			// while sort mode is active.
			if (sortableItemsContainer != null && sortableItemsContainer.IsSortModeOn) {
				pointerEventData.Use();
			}
		}

		private void LoadPrimaryData() {
			// A new primary load schedules its own expiry reload, so any pending one is cancelled
			// first.
			if (expiryReloadCoroutine != null) {
				StopCoroutine(expiryReloadCoroutine);
			}

			StartCoroutine(LoadPrimaryDataAfterOtherLoadings());
		}

		private IEnumerator LoadPrimaryDataAfterOtherLoadings() {
			// Waits until no primary or full load is running. isPrimaryDataLoading is cleared at
			// the end of ProcessPrimaryData or in HandleError.
			while (isPrimaryDataLoading || isFullDataLoading) {
				yield return null;
			}

			isPrimaryDataLoading = true;
			MainConvergenceShortcut.MainConvergence.Ask<IGlobalPreloader>().LoadBegin();
			dataTransceiver.LoadPrimaryDataAsync(requestItemsFor, HandlePrimaryData, HandleError);
		}

		private IEnumerator LoadFullDataAfterOtherLoadings() {
			while (isFullDataLoading) {
				yield return null;
			}

			// The flag is set before the two frame waits, so CheckFull calls made in the meantime
			// queue behind this one.
			isFullDataLoading = true;
			yield return null;
			yield return null;

			// Skips items that already have full data or already have a request pending. Marking
			// them on the way below stops a later pass from requesting them again.
			var relevantItems = view.GetVisibleItems().ToList().FindAll(item => !item.Model.IsFullDataSet && !item.Model.IsSupplementaryDataOnTheWay);

			if(relevantItems.Any()) {
				relevantItems.ForEach(item => item.Model.IsSupplementaryDataOnTheWay = true);

				var ids = new List<long>();
				relevantItems.ForEach(item => ids.Add(item.Model.Id));

				var globalPreloader = MainConvergenceShortcut.MainConvergence.Ask<IGlobalPreloader>();
				globalPreloader.LoadBegin();
				// The request always uses FilterWholeInventory, whatever requestItemsFor is set
				// to.
				dataTransceiver.LoadFullDataAsync(ItemTags.FilterWholeInventory, ids, HandleFullData, HandleFullDataLoadingError);

				void HandleFullData(InventoryFullDataRoot supplementaryData) {
					// LoadEnd runs before the destroyed check so it always matches the LoadBegin
					// above.
					globalPreloader.LoadEnd();
					if (isDestroyed) {
						return;
					}
					
					inventoryModel.ProcessFullData(supplementaryData);
					// Full data can change what the context-action check returns, so every item is
					// checked again.
					UpdateAllItemsContextActionAvailability();
					isFullDataLoading = false;
				}

				void HandleFullDataLoadingError(string error) {
					globalPreloader.LoadEnd();
					
					if (isDestroyed) {
						return;
					}

					isFullDataLoading = false;
					Debug.LogError(error);
					MainConvergenceShortcut.MainConvergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();

					try {
						// Clears the pending marks so these items are requested again on the next
						// CheckFull.
						relevantItems.ForEach(item => item.Model.IsSupplementaryDataOnTheWay = false);
					} catch {
						// ignored
					}
				}
			} else {
				// Nothing to fetch, so the flag is released at once and queued full loads can
				// continue.
				isFullDataLoading = false;
			}
		}

		private void HandleError(string error) {
			// Clearing the flag lets queued loads proceed after a failed primary request.
			isPrimaryDataLoading = false;
			MainConvergenceShortcut.MainConvergence.Ask<IGlobalPreloader>().LoadEnd();
			MainConvergenceShortcut.MainConvergence.Ask<IMessageDisplay>().ShowMessage(
				MainConvergenceShortcut.MainConvergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("common.ConnectionError"));
		}

		private void HandlePrimaryData(InventoryPrimaryDataRoot primaryData) {
			// Ends the preloader before the destroyed check, matching the LoadBegin in
			// LoadPrimaryDataAfterOtherLoadings.
			MainConvergenceShortcut.MainConvergence.Ask<IGlobalPreloader>().LoadEnd();
			
			if (isDestroyed) {
				return;
			}

			StartCoroutine(ProcessPrimaryData());
			
			IEnumerator ProcessPrimaryData() {
				// isPrimaryDataLoading stays true until this processing finishes, so full loads
				// wait for the new items.
				yield return StartCoroutine(inventoryModel.ProcessPrimaryData(primaryData));
				
				// Holds the smallest ExpirySeconds among expiring items. For example, items
				// expiring in 30 and 120 seconds schedule a reload after 31 seconds. Left at
				// long.MaxValue, it means no item expires and nothing is scheduled.
				var expires = long.MaxValue;
				var itemModels = inventoryModel.GetAllItems();

				foreach (var itemModel in itemModels) {
					itemModel.UserId = currentPlayerId;
					itemModel.IsItemInstance = true;
					AddAdditionalTagsForItem(itemModel);

					if (itemModel.CheckTag(ItemTags.Expires)) {
						expires = Math.Min(expires, itemModel.ExpirySeconds);
					}
				}

				if (expires < long.MaxValue) {
					expiryReloadCoroutine = StartCoroutine(ReloadAfterExpiry(expires));
				}

				// Only a whole-inventory request sees every item, so only then is an id marked as
				// new but missing from the loaded items unmarked.
				if (requestItemsFor == InventoryRequestVariants.WholeInventory) {
					var newItemsIdsList = newInventoryItemsMarker.GetNewItemsIdsList();

					foreach (var newItemId in newItemsIdsList) {
						if (!itemModels.Exists(itemModel => itemModel.Id == newItemId)) {
							newInventoryItemsMarker.SetItemAsNoLongerNew(newItemId);
						}
					}
				}

				isPrimaryDataLoading = false;
			}
		}

		private IEnumerator ReloadAfterExpiry(long expires) {
			// Waits one second past the earliest expiry before reloading.
			yield return new WaitForSeconds(expires + 1);
			Reload();
			expiryReloadCoroutine = null;
		}

		private void AddAdditionalTagsForItem(IItemModel itemModel) {
			tagsToAdd.ForEach(tag => itemModel.SetTag(tag, true));
		}

		private void HandleScrollChange() {
			// Debounce: each scroll restarts the 0.5 second wait, so CheckFull runs only after
			// scrolling has paused that long.
			if (scrollChangeCoroutine != null) {
				StopCoroutine(scrollChangeCoroutine);
			}

			scrollChangeCoroutine = StartCoroutine(DelayedFilterChange());
		}

		private IEnumerator DelayedFilterChange() {
			yield return delayAfterScroll;
			scrollChangeCoroutine = null;
			CheckFull();
		}

		private void HandleRarityFilterChange(ItemTags filterTag, bool isSelected) {
			inventoryModel.ChangeRarityFilterActivity(filterTag, isSelected);
		}

		private void HandleMiscellaneousFilterChange(ItemTags filterTag, bool isSelected) {
			inventoryModel.ChangeMiscellaneousFilterActivity(filterTag, isSelected);
		}

		private void HandleTabChangeByUserInput(Common.UI.Tabs.Tab activatedTab) {
			inventoryModel.ActiveTabTag = activatedTab.GetComponent<IItemTagImplementation>().ItemTag;
		}

		private void OnDestroy() {
			MainConvergenceShortcut.MainConvergence.Unregister(this);
			StopAllCoroutines();
			// Pending request callbacks check this flag and do nothing after destruction.
			isDestroyed = true;
		}

		private void CheckFull() {
			// Each call starts its own coroutine; extra calls queue on isFullDataLoading rather
			// than being dropped.
			StartCoroutine(LoadFullDataAfterOtherLoadings());
		}

		public void HandleUiClose() {
			// Stopping the coroutines would leave the flags set forever, so both are reset here. A
			// request already sent can still call back later.
			StopAllCoroutines();
			isFullDataLoading = false;
			isPrimaryDataLoading = false;
			view.PrepareToClose();
		}

		public void HandleItemEquip(IItemModel itemModel, int amount) {
			if (isDestroyed) {
				return;
			}
			
			if (!respondToEquipmentChanges) {
				return;
			}
			
			var existingItemModel = inventoryModel.GetItemWithId(itemModel.Id);

			// The equipped amount comes out of the stack. For example, 5 owned and 2 equipped
			// leaves 3, while equipping all 5 removes the item.
			if (existingItemModel.Amount > amount) {
				existingItemModel.Amount -= amount;
			} else {
				inventoryModel.RemoveItem(itemModel);
			}
		}
		
		public void HandleItemUnequip(IItemModel itemModel, int amount) {
			if (isDestroyed) {
				return;
			}

			if (!respondToEquipmentChanges) {
				return;
			}

			var existingItemModel = inventoryModel.GetItemWithId(itemModel.Id);
			
			// Unequipped items join an existing stack with the same id, or else come back as a
			// fresh clone.
			if (existingItemModel != null) {
				existingItemModel.Amount += amount;
			} else {
				AddItemClone(itemModel);
			}
		}

		/// <summary>
		/// The clone gets this player's id, slot 0 and SortNumber long.MaxValue, and its
		/// context-action tag is set before it enters the model.
		/// </summary>
		private void AddItemClone(IItemModel itemModel) {
			var modelClone = itemModel.CloneUnmodified();
			AddAdditionalTagsForItem(modelClone);
			modelClone.UserId = currentPlayerId;
			modelClone.SlotNumber = 0;
			modelClone.SortNumber = long.MaxValue;
			UpdateOneItemContextActionAvailability(modelClone);
			inventoryModel.AddItems(new List<IItemModel> { modelClone });
		}

		public void HandleItemTrashing(IItemModel itemModel, int amountChange) {
			if (isDestroyed) {
				return;
			}

			var existingItemModel = inventoryModel.GetItemWithId(itemModel.Id);
			
			if (existingItemModel == null) {
				return;
			}
			
			// amountChange is signed. With amount 3, a change of -3 removes the item and a change
			// of -1 leaves 2.
			if (existingItemModel.Amount + amountChange <= 0) {
				inventoryModel.RemoveItem(existingItemModel);	
			} else {
				existingItemModel.Amount += amountChange;
			}
		}

		public void Reload() {
			// Before Start this only clears the flag, so Start performs the load; after Start it
			// loads at once.
			dontLoadOnStart = false;
			if (started) {
				LoadPrimaryData();
			}
		}
		
		public void RespondToPurchaseSuccess() {
			Reload();
		}

		public IInventoryModel GetInventoryModel() {
			return inventoryModel;
		}
		
		public void HandleItemDepositedToBankChest(IItemModel itemModel, long serverTimeMilliseconds, int amount) {
			if (isDestroyed) {
				return;
			}
			
			ProcessItemDepositToBankChestOrSafe(itemModel, amount);
		}

		public void HandleItemDepositedToBankSafe(IItemModel itemModel, long serverTimeMilliseconds, int amount) {
			if (isDestroyed) {
				return;
			}
			
			ProcessItemDepositToBankChestOrSafe(itemModel, amount);
		}

		/// <summary>
		/// Shared by chest and safe deposits; the server time is not used. Items not in this
		/// inventory are ignored, and otherwise the deposited amount is taken off the stack or the
		/// item is removed.
		/// </summary>
		private void ProcessItemDepositToBankChestOrSafe(IItemModel itemModel, int amount) {
			var existingItemModel = inventoryModel.GetItemWithId(itemModel.Id);

			if (existingItemModel == null) {
				return;
			}

			if (existingItemModel.Amount > amount) {
				existingItemModel.Amount -= amount;
			} else {
				inventoryModel.RemoveItem(itemModel);
			}
		}

		public void HandleItemWithdrawnFromBankChest(IItemModel itemModel, long newItemId, int amount) {
			if (isDestroyed) {
				return;
			}
			
			ProcessItemWithdrawalFromBankChestOrSafe(itemModel, newItemId, amount);
		}

		public void HandleItemWithdrawnFromBankSafe(IItemModel itemModel, long newItemId, int amount) {
			if (isDestroyed) {
				return;
			}
			
			ProcessItemWithdrawalFromBankChestOrSafe(itemModel, newItemId, amount);
		}

		private void ProcessItemWithdrawalFromBankChestOrSafe(IItemModel itemModel, long newItemId, int amount) {
			// A withdrawn item arrives under newItemId, so the lookup uses that id rather than the
			// model's own.
			var existingItemModel = inventoryModel.GetItemWithId(newItemId);
				
			if (existingItemModel == null) {
				// Builds a fresh model from a full-data copy carrying the new id and the withdrawn
				// amount, then adds it through AddItemClone, which copies it once more.
				var fullDataModel = itemModel.GetFullDataCopy();
				fullDataModel.Id = newItemId;
				fullDataModel.Amount = amount;
				var clone = itemModelsFactory.ProduceEmptyModel();
				clone.PopulateFromFullData(fullDataModel);
				
				clone.UserId = currentPlayerId;
				
				AddItemClone(clone);
			} else {
				existingItemModel.Amount += amount;
			}
		}

		public void SetItemsContextActionCheckFunction(ItemContextActionCheck checkFunction) {
			itemContextActionCheckFunction = checkFunction;
			// Applied to every current item right away; items added later or refreshed by full
			// data are checked again.
			UpdateAllItemsContextActionAvailability();
		}

		private void UpdateAllItemsContextActionAvailability() {
			if(inventoryModel != null && itemContextActionCheckFunction != null) {
				var itemsList = inventoryModel.GetAllItems();
				itemsList.ForEach(UpdateOneItemContextActionAvailability);
			}
		}

		private void UpdateOneItemContextActionAvailability(IItemModel itemModel) {
			// Without a check function, item ContextButton tags are left as they are.
			if (itemContextActionCheckFunction != null) {
				itemModel.SetTag(ItemTags.ContextButton, itemContextActionCheckFunction(itemModel));
			}
		}

		public void RespondToNewInventoryItems(List<long> itemIdsList) {
			// The id list is not used; a full primary reload picks up the new items.
			Reload();
		}

		/// <summary>
		/// Both accessors return this component, which implements the controller and the
		/// model-provider interfaces.
		/// </summary>
		public override IInventoryController GetInventoryController() {
			return this;
		}

		public override IInventoryModelProvider GetInventoryModelProvider() {
			return this;
		}
	}
}

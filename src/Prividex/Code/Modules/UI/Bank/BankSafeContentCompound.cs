/*
 * Shows the player's bank safe contents as pooled item views inside a container. The views are
 * padded with empty placeholder slots up to the cell count, and an add-cell button follows them
 * when the server reports a price for a new cell. On Start it gets its services from the
 * convergence, wires the search and rarity filters and requests the safe contents; each XML reply
 * rebuilds the item views, then refreshes cell data, the capacity hint, the placeholders and the
 * button, in that order. Deposits, withdrawals and reload instructions arrive through the
 * responder interfaces, and these change amounts in place or add or remove views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI.Bank;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Modules.UI.Bank.SubUis;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Bank
{
	public class BankSafeContentCompound : MonoBehaviour, IItemDepositToBankSafeResponder, IItemWithdrawFromBankSafeResponder,
		IBankSafeReloadInstructionResponder
	{
		[SerializeField]
		private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

		[SerializeField]
		private TMP_InputField searchFilter;

		[SerializeField]
		private List<Toggle> rarityFilterToggles;

		[SerializeField]
		private GameObject capacityHinter;

		[SerializeField]
		private Button clearFiltersButton;

		[SerializeField]
		private GameObject slotPrefab;
			
		[SerializeField]
		private GameObject addSlotButtonPrefab;
			
		[SerializeField]
		private GameObject cellsContainer;

		private IUiManager uiManager;
		private Button addSlotButton;
		private List<GameObject> slots;

		/// <summary>
		/// Looked up with GetComponent on every access rather than cached.
		/// </summary>
		private ISimpleHintInvoker CapacityHinter => capacityHinter.GetComponent<ISimpleHintInvoker>();
			
		private BankDataTransceiver dataTransceiver;
			
		/// <summary>
		/// Total cells from the server's cells_num attribute; 0 when it is absent or unparsable.
		/// </summary>
		private int cellsNumber;
		/// <summary>
		/// Keeps the last parsed new_cell_cost; a value of 0 or less means no add-cell button is
		/// shown.
		/// </summary>
		private int cellPrice;

		/// <summary>
		/// Counts item views, not stacked amounts. It is reset at the start of AddItems and moved
		/// by AddItem and RemoveItem.
		/// </summary>
		private int itemsCount;
			
		private IItemsFactory itemsFactory;
		private IItemModelsFactory itemModelsFactory;
		private List<IItem> items;

		private long currentPlayerId;

		internal event Action<IItemModel> OnItemAdded;
		internal event Action OnAnyFilterChange;
			
		internal bool IsAnyFilterActive { get; private set; }

		/// <summary>
		/// Set in OnDestroy so that a reply arriving after destruction is ignored.
		/// </summary>
		private bool isDestroyed;

		private void Awake()
		{
			// Registering lets the convergence route deposit, withdraw and reload calls here;
			// OnDestroy unregisters.
			convergence.Register(this);
		}

		private void Start()
		{
			slots = new List<GameObject>();
			items = new List<IItem>();
			uiManager = convergence.Ask<IUiManager>();
			itemsFactory = convergence.Ask<IItemsFactory>();
			itemModelsFactory = convergence.Ask<IItemModelsFactory>();

			currentPlayerId = convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel().PlayerId;

			// Filters run again on every keystroke and on every toggle change.
			searchFilter.onValueChanged.AddListener(filter => ProcessFilters());
			rarityFilterToggles.ForEach(toggle => toggle.onValueChanged.AddListener(value => ProcessFilters()));

			clearFiltersButton.onClick.AddListener(() =>
			{
				// The without-notify setters stop each toggle and the text field from starting its
				// own filter pass; one pass runs afterwards.
				rarityFilterToggles.ForEach(toggle => toggle.SetIsOnWithoutNotify(false));
				searchFilter.SetTextWithoutNotify(null);
				ProcessFilters();
			});

			dataTransceiver = convergence.Ask<BankDataTransceiver>();
			// Must run after dataTransceiver is assigned on the line above.
			LoadSafeTabContentData();
		}

		private void OnDestroy()
		{
			isDestroyed = true;
			convergence?.Unregister(this);
		}

		private void LoadSafeTabContentData()
		{
			dataTransceiver.LoadSafeTabContentData(HandleTabContentData);
		}

		private void HandleTabContentData(XDocument xDocument)
		{
			//The request has been awaited, but the view is already destroyed - need to just quit, pointers are killed
			if (isDestroyed)
			{
				return;
			}
				
			// AddItems must run before UpdateCapacityText and UpdateFreeSlots because it sets
			// itemsCount. UpdateCellsInfo must also run before them because it sets cellsNumber.
			ClearItems();
			UpdateCellsInfo(xDocument);
			AddItems(xDocument);
			UpdateCapacityText();
			UpdateFreeSlots();
			UpdateAddSlotButton();
		}

		private void AddItems(XDocument xDocument)
		{
			itemsCount = 0;
			// A missing root or no item elements leaves zero items.
			List<XElement> elements = xDocument?.Root?.Elements("item").ToList();
			if (elements != null)
			{
				foreach (XElement element in elements)
				{
					var serializer = new XmlSerializer(typeof(FullItemData));
					FullItemData itemData = (FullItemData)serializer.Deserialize(element.CreateReader());

					IItemModel itemModel = itemModelsFactory.ProduceEmptyModel();
					itemModel.PopulateFromFullData(itemData);
					itemModel.UserId = currentPlayerId;
					
					AddItem(itemModel);
				}
			}
		}

		private void ProcessFilters()
		{
			foreach (var item in items)
			{
				// Case-insensitive substring match on the title, and blank text matches
				// everything. For example, "sw" matches "Long Sword".
				bool shouldShow = string.IsNullOrWhiteSpace(searchFilter.text) || item.Model.Title.ToLower().Contains(searchFilter.text.ToLower());
				// With no toggle on, rarity does not restrict. Otherwise the item needs the tag of
				// at least one toggled-on filter.
				shouldShow = shouldShow && (!rarityFilterToggles.Any(toggle => toggle.isOn) || rarityFilterToggles.Any(toggle => toggle.isOn && item.Model.CheckTag(toggle.GetComponent<IItemTagImplementation>().ItemTag)));
				item.GameObject.SetActive(shouldShow);
			}

			bool hadAnyFilter = IsAnyFilterActive;
			IsAnyFilterActive = !string.IsNullOrWhiteSpace(searchFilter.text) || rarityFilterToggles.Any(toggle => toggle.isOn);
			// The event fires only when the state changes between filtered and unfiltered, not on
			// every pass.
			if (IsAnyFilterActive != hadAnyFilter)
			{
				OnAnyFilterChange?.Invoke();
			}
		}
			
		private void BuyCell(bool usePremiumMoney)
		{
			dataTransceiver.BuySafeCell(cellPrice, usePremiumMoney, HandleSlotsData);
		}
			
		private void HandleSlotsData(XDocument xDocument)
		{
			string error = xDocument?.Root?.Attribute("error")?.Value;
			// Only "0" counts as success. Any other value, including a missing attribute (null),
			// is passed to the message display.
			if (error == "0")
			{
				UpdateCellsInfo(xDocument);
				UpdateCapacityText();
				UpdateFreeSlots();
				UpdateAddSlotButton();
				// The player model is refreshed because the purchase spent currency.
				convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
			}
			else
			{
				convergence.Ask<IMessageDisplay>().ShowMessage(error);
			}
		}
			
		private void UpdateCellsInfo(XDocument xDocument)
		{
			var cellsNumberParsed = int.TryParse(xDocument?.Root?.Attribute("cells_num")?.Value, out cellsNumber);
			if (!cellsNumberParsed)
			{
				cellsNumber = 0;
			}
				
			// A missing or unparsable cost leaves the previous price in place.
			bool cellPriceParsed = int.TryParse(xDocument?.Root?.Attribute("new_cell_cost")?.Value, out var cellPrivateParsedValue);
			if (cellPriceParsed)
			{
				cellPrice = cellPrivateParsedValue;
			}
		}

		private void UpdateCapacityText()
		{
			string localizedTemplate = convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("building.capacity_hint");
			// For example, with 3 items and 10 cells, %CURRENT% becomes "3" and %TOTAL% becomes
			// "10".
			CapacityHinter.GetModel().Text = localizedTemplate.Replace("%CURRENT%", itemsCount.ToString()).Replace("%TOTAL%", cellsNumber.ToString());
		}

		internal void ClearFilters()
		{
			searchFilter.SetTextWithoutNotify(null);
			rarityFilterToggles.ForEach(toggle => toggle.SetIsOnWithoutNotify(false));
			ProcessFilters();
		}

		private void AddItem(IItemModel itemModel)
		{
			itemModel.AddTag(ItemTags.OwnerInventory);
				
			IItem item = itemsFactory.ProduceRegularItemFromPool(itemModel);
			// Passing false keeps the pooled view's local layout values instead of its world
			// position.
			item.GameObject.transform.SetParent(cellsContainer.transform, false);
				
			items.Add(item);
			itemsCount++;
			
			OnItemAdded?.Invoke(itemModel);
		}

		private void RemoveItem(long itemId)
		{
			IItem item = items.Find(item => item.Model.Id == itemId);
			items.Remove(item);
			itemsFactory.ReturnItemToPool(item);
			itemsCount--;
		}
			
		/// <summary>
		/// The button is destroyed and recreated so that it ends up as the last child of the
		/// container. Its listener reads cellPrice when clicked.
		/// </summary>
		private void UpdateAddSlotButton()
		{
			if (addSlotButton != null)
			{
				Destroy(addSlotButton.gameObject);
				addSlotButton = null;
			}
				
			if (cellPrice > 0)
			{
				addSlotButton = Instantiate(addSlotButtonPrefab, cellsContainer.transform).GetComponent<Button>();
				addSlotButton.onClick.AddListener(() =>
				{
					GameObject window = uiManager.OpenArbitraryUi(Uis.BuyBankSafeCell);
					var buyWindow = window.GetComponent<BuyBankSafeCellWindowCompound>();
					buyWindow.Setup(cellPrice, BuyCell);
				});
			}
		}

		private void UpdateFreeSlots()
		{
			slots.ForEach(Destroy);
			slots.Clear();
			// For example, 10 cells and 3 items give 7 placeholders. If items outnumber cells, the
			// loop adds none.
			int slotsToAdd = cellsNumber - itemsCount;
			int count;
			for (count = 0; count < slotsToAdd; count++)
			{
				slots.Add(Instantiate(slotPrefab, cellsContainer.transform));
			}

			if (addSlotButton != null)
			{
				// Keeps the button after the placeholders that were just instantiated.
				addSlotButton.transform.SetAsLastSibling();
			}
		}

		/// <summary>
		/// Returns the live list, so callers see later changes.
		/// </summary>
		internal List<IItem> GetAllItems() => items;

		private void ClearItems()
		{
			// Views go back to the pool; itemsCount is reset later in AddItems.
			items.ForEach(item => itemsFactory.ReturnItemToPool(item));
			items.Clear();
		}

		public void HandleItemDepositedToBankSafe(IItemModel itemModel, long newItemId, int amount)
		{
			// A deposit that merges into an existing stack only raises its amount, so capacity and
			// slots stay unchanged.
			IItem existingItem = items.Find(item => item.Model.Id == newItemId);
			if (existingItem != null)
			{
				existingItem.Model.Amount += amount;
			}
			else
			{
				// A new stack copies the deposited item's data but takes the server's id and only
				// the deposited amount.
				IFullItemData data = itemModel.GetFullDataCopy();
				data.Id = newItemId;
				data.Amount = amount;
					
				IItemModel newModel = itemModelsFactory.ProduceEmptyModel();
				newModel.PopulateFromFullData(data);
				newModel.UserId = currentPlayerId;
				AddItem(newModel);
			
				UpdateCapacityText();
				UpdateFreeSlots();
				UpdateAddSlotButton();
			}
		}

		public void HandleItemWithdrawnFromBankSafe(IItemModel itemModel, long newItemId, int amount)
		{
			// The safe view is found by the deposited model's own Id. A withdrawal smaller than
			// the stored amount decrements it; an equal or larger one removes the view and frees a
			// cell.
			IItem existingItem = items.Find(item => item.Model.Id == itemModel.Id);
			if (existingItem.Model.Amount > amount)
			{
				existingItem.Model.Amount -= amount;
			}
			else
			{
				RemoveItem(itemModel.Id);
			
				UpdateCapacityText();
				UpdateFreeSlots();
				UpdateAddSlotButton();
			}
		}

		/// <summary>
		/// A reload refetches and rebuilds the whole contents.
		/// </summary>
		public void RespondToBankSafeReloadInstruction() => LoadSafeTabContentData();
	}
}

/*
 * Shows the contents of one or more bank chests as a filterable grid of pooled item views, with
 * placeholder slots for free cells and a button for buying more cells. A chest-list XML document
 * fetched through BankDataTransceiver drives everything: HandleTabContentData rebuilds the chest
 * list, the dropdown and the item views, then refreshes counts, filters, capacity text, free slots
 * and the buy button in a fixed order. The dropdown, search field and rarity toggles choose which
 * items are visible. Deposit, withdraw and cell-purchase callbacks patch the same item list and
 * the item-to-chest map in place, so a full reload is not needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Convergence.Abstractions;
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
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Prividex.Code.Modules.UI.Bank
{
    public class BankChestContentCompound : MonoBehaviour,
        IItemDepositToBankChestResponder,
        IItemWithdrawFromBankChestResponder,
        IBankChestContentModelProvider,
        IBankChestContentModel,
        IBankExtendedAccessChangeResponder,
        IBankChestReloadInstructionResponder
    {
        [SerializeField] private AbstractConvergence convergence;
        [SerializeField] private BankChestSortableContainerWrapper sortableItemsContainer;
        [SerializeField] private GameObject noExtendedAccessHinter;
        [SerializeField] private GameObject singleBankTitleRoot;
        [SerializeField] private TextMeshProUGUI singleBankTitleField;
        [SerializeField] private GameObject dropdownRoot;
        [SerializeField] private TMP_Dropdown dropdown;
        [SerializeField] private TMP_InputField searchFilter;
        [SerializeField] private List<Toggle> rarityFilterToggles;
        [SerializeField] private GameObject capacityHinter;
        [SerializeField] private Button clearFiltersButton;
        [SerializeField] private GameObject slotPrefab;
        [SerializeField] private GameObject addSlotButtonPrefab;
        [SerializeField] private GameObject cellsContainer;
        
        /// <summary>
        /// The hint component is looked up on every access rather than cached.
        /// </summary>
        private ISimpleHintInvoker CapacityHinter => capacityHinter.GetComponent<ISimpleHintInvoker>();
        
        internal event Action<IItemModel> OnItemAdded;
        internal event Action OnAnyFilterChange;

        /// <summary>
        /// True when the all-banks view is on, the search text is not blank, or any rarity toggle
        /// is on.
        /// </summary>
        internal bool IsAnyFilterActive { get; private set; }

        private IUiManager uiManager;
        private Button addSlotButton;
        private List<GameObject> slots;
        private BankDataTransceiver dataTransceiver;
        private int currentChestCellsNumber;
        private int buyNewCellsPrice;
        private int selectedChestItemsCount;
        private IItemsFactory itemsFactory;
        private IItemModelsFactory itemModelsFactory;
        private List<IItem> items;
        private string currentBankTitle;
        private List<BankChestData> chestList;
        private Dictionary<int, int> dropdownItemNumberToChestId;
        /// <summary>
        /// Records the chest each item view belongs to. Filtering and per-chest counts read only
        /// this map, so every entry in items must also be a key here.
        /// </summary>
        private Dictionary<IItem, int> itemToChestId;
        private int selectedChestCellsNumber;
        private int currentChestItemsCount;
        private int allChestsCellsNumber;
        private int allChestsItemsCount;
        private int allBanksOptionNumber;
        private bool isAllBanksFilterActive;
        private int buyNewCellsQuantity;
        private bool isDestroyed;
        private IRawLocalizationDataProvider localization;
        private int selectedChestId;
        /// <summary>
        /// The setter copies the value into the sortable container, so both always agree on which
        /// chest is selected.
        /// </summary>
        public int SelectedChestId
        {
            get { return selectedChestId; }
            private set
            {
                selectedChestId = value;
                sortableItemsContainer.SelectedChestId = value;
            }
        }
        public int CurrentChestId { get; private set; }
        public bool ExtendedAccessActive { get; private set; }
        /// <summary>
        /// Makes only the first load adopt the server's current chest as the selection; later
        /// reloads keep whatever the user picked.
        /// </summary>
        private bool isChestAlreadySelected;

        protected void Awake()
        {
            // Registers this object with the convergence container in Awake so it can answer
            // deposit, withdraw, reload and access-change calls routed through the container.
            convergence.Register(this);
            slots = new List<GameObject>();
            items = new List<IItem>();
        }

        private void Start()
        {
            noExtendedAccessHinter.SetActive(false);
        
            // Dependencies are resolved in Start, and the first load is started only after they
            // are all available.
            uiManager = convergence.Ask<IUiManager>();
            itemsFactory = convergence.Ask<IItemsFactory>();
            itemModelsFactory = convergence.Ask<IItemModelsFactory>();
            localization = convergence.Ask<IRawLocalizationDataProvider>();
        
            dropdown.onValueChanged.AddListener(HandleDropdownValueChange);
            searchFilter.onValueChanged.AddListener(_ => ProcessFilters());
            rarityFilterToggles.ForEach(toggle => toggle.onValueChanged.AddListener(_ => ProcessFilters()));
            // The toggles and search text are reset without notifying, so the filters are
            // recalculated once instead of once per toggle.
            clearFiltersButton.onClick.AddListener(() => 
            {
                rarityFilterToggles.ForEach(toggle => toggle.SetIsOnWithoutNotify(false));
                searchFilter.SetTextWithoutNotify(null);
                ProcessFilters();
            });
        
            dataTransceiver = convergence.Ask<BankDataTransceiver>();
        
            LoadChestTabContentData();
        }
    
        protected void OnDestroy()
        {
            convergence.Unregister(this);
            // Load and supplementary-data callbacks can arrive after this object is destroyed;
            // they check this flag and return early.
            isDestroyed = true;
        }

        public void RespondToBankChestReloadInstruction()
        {
            LoadChestTabContentData();
        }
    
        private void LoadChestTabContentData()
        {
            dataTransceiver.LoadChestTabContentData(HandleTabContentData);
        }

        /// <summary>
        /// The order of these steps matters. Old views go back to the pool before Prepare replaces
        /// the item-to-chest map. Items must exist before they can be counted and filtered.
        /// Filtering must run before the supplementary request, because that request only asks for
        /// items that are active in the hierarchy.
        /// </summary>
        private void HandleTabContentData(XDocument xDocument)
        {
            if (isDestroyed)
            {
                return;
            }
            ClearItems();
            Prepare(xDocument);
            AddItems();
            UpdateExtendedAccessHinter();
            UpdateCellsNumber();
            RecalculateItemsCount();
            ProcessFilters();
            UpdateSupplementaryItemDatas();
            UpdateCapacityText();
            UpdateFreeSlots();
            UpdateAddSlotButton();
        }

        private void Prepare(XDocument xDocument)
        {
            chestList = new List<BankChestData>();
            dropdownItemNumberToChestId = new Dictionary<int, int>();
            itemToChestId = new Dictionary<IItem, int>();
            // A missing attribute or document gives chest id 0; a non-numeric value makes
            // int.Parse throw.
            CurrentChestId = int.Parse(xDocument?.Root?.Attribute("current_safe_id")?.Value ?? "0");
            if (!isChestAlreadySelected)
            {
                isChestAlreadySelected = true;
                SelectedChestId = CurrentChestId;
            }
            // Any non-zero integer in this attribute turns extended access on.
            ExtendedAccessActive = Convert.ToBoolean(int.Parse(xDocument?.Root?.Attribute("all_safes_actions_allow")?.Value ?? "0"));
            currentBankTitle = xDocument?.Root?.Attribute("current_safe_title")?.Value;
            // TryParse leaves 0 when the attribute is missing or invalid, so price and quantity
            // fall back to 0, and a price of 0 hides the buy button.
            int.TryParse(xDocument?.Root?.Attribute("new_cell_cost")?.Value, out int cellCost);
            int.TryParse(xDocument?.Root?.Attribute("new_cells_quantity")?.Value, out int cellQuantity);
            buyNewCellsPrice = cellCost;
            buyNewCellsQuantity = cellQuantity;

            // When the current chest id is 0, an entry holding only the current title and an empty
            // item list is placed at the front of the list, before the chests parsed from
            // SafesList.
            if (CurrentChestId == 0)
            {
                BankChestData mainChestData = new BankChestData
                {
                    Title = currentBankTitle,
                    Items = new List<PrimaryItemData>()
                };
                chestList.Add(mainChestData);
            }

            List<XElement> elements = xDocument?.Root?.Element("SafesList")?.Elements("safe")?.ToList();
            if (elements != null)
            {
                foreach (XElement element in elements)
                {
                    chestList.Add(new BankChestData(element));
                }
            }
        
            // The dropdown is used only when there is more than one chest. Option index i maps to
            // chestList[i].Id, and one extra "all banks" option is appended last. For example,
            // three chests give options 0–2 for the chests and option 3 for all banks.
            if (chestList.Count > 1)
            {
                singleBankTitleRoot.SetActive(false);
                dropdownRoot.SetActive(true);
                dropdown.ClearOptions();
                List<TMP_Dropdown.OptionData> optionList = new List<TMP_Dropdown.OptionData>();
                for (int i = 0, count = chestList.Count; i < count; i++)
                {
                    BankChestData chestData = chestList[i];
                    optionList.Add(new TMP_Dropdown.OptionData(chestData.Title));
                    dropdownItemNumberToChestId.Add(i, chestData.Id);
                }
                dropdown.AddOptions(optionList);
                dropdown.AddOptions(new List<TMP_Dropdown.OptionData>
                    { new TMP_Dropdown.OptionData(localization.GetLocalizedString("building.bank_all_banks")) });
                allBanksOptionNumber = dropdown.options.Count - 1;
                SetDropdownValueToSelectedChest();
            }
            else
            {
                singleBankTitleRoot.SetActive(true);
                dropdownRoot.SetActive(false);
                singleBankTitleField.text = currentBankTitle;
            }
        }

        private void SetDropdownValueToSelectedChest()
        {
            // If no option maps to the selected id, List.Find returns a default pair with Key 0,
            // so the first option is chosen.
            dropdown.value = dropdownItemNumberToChestId.ToList().Find(pair => pair.Value == SelectedChestId).Key;
        }

        /// <summary>
        /// Each item's primary data fills a fresh empty model, which is then registered under the
        /// id of the chest it came from.
        /// </summary>
        private void AddItems()
        {
            foreach (BankChestData chestData in chestList)
            {
                foreach (PrimaryItemData itemData in chestData.Items)
                {
                    IItemModel itemModel = itemModelsFactory.ProduceEmptyModel();
                    itemModel.PopulateFromPrimaryData(itemData);
                    AddItem(itemModel, chestData.Id);
                }
            }
        }

        private void ClearItems()
        {
            items.ForEach(item => itemsFactory.ReturnItemToPool(item));
            items.Clear();
        }

        /// <summary>
        /// Only visible items that still lack full data, and that have no request already in
        /// progress, are requested, in one batch. No call is made when the list is empty.
        /// </summary>
        private void UpdateSupplementaryItemDatas()
        {
            List<long> idList = new List<long>();
            foreach (IItem item in items)
            {
                if (item.GameObject.activeInHierarchy && !item.Model.IsFullDataSet && !item.Model.IsSupplementaryDataOnTheWay)
                {
                    idList.Add(item.Model.Id);
                }
            }
            if (idList.Any())
            {
                dataTransceiver.LoadSupplementaryItemDatas(idList, HandleSupplementaryDatas);
            }
        }

        /// <summary>
        /// Each &lt;item&gt; element is deserialized into FullItemData and matched to a loaded item
        /// by Id. Elements with no matching item are skipped.
        /// </summary>
        private void HandleSupplementaryDatas(XDocument xDocument)
        {
            if (isDestroyed)
            {
                return;
            }
            // This local hides the items field, which is why the field is reached through
            // this.items below.
            IEnumerable<XElement> items = xDocument?.Root?.Element("items")?.Elements("item");
            if (items == null)
            {
                return;
            }
            foreach (XElement xElement in items)
            {
                FullItemData itemData = (FullItemData)new XmlSerializer(typeof(FullItemData)).Deserialize(xElement.CreateReader());
                var itemModel = this.items.Find(item => item.Model.Id == itemData.Id)?.Model;
                if (itemModel == null)
                {
                    continue;
                }
                itemModel.PopulateFromFullData(itemData);
            }
        }

        /// <summary>
        /// Runs when the all-banks view is turned on or off. It refreshes the same things as a full
        /// load, except that it rebuilds no items and does not recalculate cell numbers.
        /// </summary>
        private void HandleAllBanksFilterChange()
        {
            RecalculateItemsCount();
            ProcessFilters();
            UpdateSupplementaryItemDatas();
            UpdateCapacityText();
            UpdateFreeSlots();
            UpdateAddSlotButton();
        }

        public void RespondToBankExtendedAccessChange(bool isExtendedAccessNowActive)
        {
            ExtendedAccessActive = isExtendedAccessNowActive;
            UpdateExtendedAccessHinter();
        }

        private void HandleDropdownValueChange(int newValue)
        {
            // Choosing "all banks" resets the selection to the current chest, so the buy button
            // and the deposit target refer to that chest. Choosing it again while it is already
            // active does nothing.
            if (newValue == allBanksOptionNumber)
            {
                if (!isAllBanksFilterActive)
                {
                    SelectedChestId = CurrentChestId;
                    isAllBanksFilterActive = true;
                    HandleAllBanksFilterChange();
                }
            }
            else
            {
                // Dropdown indices map back to chest ids through the dictionary built in Prepare.
                SelectedChestId = dropdownItemNumberToChestId[newValue];
                if (isAllBanksFilterActive)
                {
                    isAllBanksFilterActive = false;
                    HandleAllBanksFilterChange();
                }
                else
                {
                    RecalculateItemsCount();
                    ProcessFilters();
                    UpdateSupplementaryItemDatas();
                    UpdateCellsNumber();
                    UpdateCapacityText();
                    UpdateFreeSlots();
                    UpdateAddSlotButton();
                }
            }
        }

        private void UpdateExtendedAccessHinter()
        {
            noExtendedAccessHinter.SetActive(!ExtendedAccessActive);
        }

        internal void ClearFilters()
        {
            // Leaving the all-banks view here happens without calling HandleAllBanksFilterChange,
            // so only visibility is recalculated.
            isAllBanksFilterActive = false; 
            SetDropdownValueToSelectedChest();
            searchFilter.SetTextWithoutNotify(null);
            rarityFilterToggles.ForEach(toggle => toggle.SetIsOnWithoutNotify(false));
            ProcessFilters();
        }

        private void ProcessFilters()
        {
            // An item is visible only if it passes all three tests. Its chest must match the
            // selection, unless the all-banks view is on. Its title must contain the search text,
            // ignoring case. If any rarity toggles are on, the item must carry the tag of at least
            // one of them. For example, with toggles A and B on, an item tagged B stays visible.
            foreach (IItem item in items)
            {
                bool visible = isAllBanksFilterActive || itemToChestId[item] == SelectedChestId;
                visible = visible && (string.IsNullOrWhiteSpace(searchFilter.text) || 
                                      item.Model.Title.ToLower().Contains(searchFilter.text.ToLower()));
                visible = visible && (!rarityFilterToggles.Any(toggle => toggle.isOn) || 
                                      rarityFilterToggles.Any(toggle => toggle.isOn && item.Model.CheckTag
                                          (toggle.GetComponent<IItemTagImplementation>().ItemTag)));
                item.GameObject.SetActive(visible);
            }
            bool oldFilterState = IsAnyFilterActive;
            // The expression reduces to allBanks || search is not blank || any toggle is on. The
            // event fires only when this value changes, not on every filter pass.
            IsAnyFilterActive = !(!isAllBanksFilterActive && string.IsNullOrWhiteSpace(searchFilter.text)) || 
                                rarityFilterToggles.Any(toggle => toggle.isOn); 
            if (IsAnyFilterActive != oldFilterState)
            {
                OnAnyFilterChange?.Invoke();
            }
        }

        private void AddItem(IItemModel itemModel, int targetChestId)
        {
            // Each added item is tagged as owned by a bank chest, hooked for long-press handling,
            // parented to the grid without keeping its world position, and recorded in both the
            // list and the chest map.
            itemModel.AddTag(ItemTags.OwnerBankChest);
            IItem itemInstance = itemsFactory.ProduceRegularItemFromPool(itemModel);
            itemInstance.View.OnLongPressPreprocess += PreprocessItemLongPress;
            itemInstance.GameObject.transform.SetParent(cellsContainer.transform, false);
            items.Add(itemInstance);
            itemToChestId.Add(itemInstance, targetChestId);
            OnItemAdded?.Invoke(itemModel);
        }

        /// <summary>
        /// While sort mode is on, the long-press event is marked as used, so handlers that run
        /// later can tell it has already been consumed.
        /// </summary>
        private void PreprocessItemLongPress(AbstractEventData pointerEventData)
        {
            if (sortableItemsContainer != null && sortableItemsContainer.IsSortModeOn)
            {
                pointerEventData.Use();
            }
        }

        private void SendBuyCell()
        {
            // The purchase always targets the selected chest. The button that leads here exists
            // only when that chest is the current one.
            dataTransceiver.BuyChestCell(SelectedChestId, buyNewCellsPrice, HandleCellBought);
        }

        /// <summary>
        /// All counts come from the item-to-chest map. Selected and current counts are the items
        /// mapped to each id, and the overall count is the total number of entries.
        /// </summary>
        private void RecalculateItemsCount()
        {
            selectedChestItemsCount = itemToChestId.Count(pair => pair.Value == SelectedChestId);
            currentChestItemsCount = itemToChestId.Count(pair => pair.Value == CurrentChestId);
            allChestsItemsCount = itemToChestId.Count;
        }

        private void UpdateCellsNumber()
        {
            // Chest id 0 is given 0 cells rather than being looked up in the list. The all-chests
            // total adds up every entry, including the prepended main entry.
            selectedChestCellsNumber = SelectedChestId != 0 ? chestList.Find(data => data.Id == SelectedChestId).CellsNumber : 0;
            currentChestCellsNumber = CurrentChestId != 0 ? chestList.Find(data => data.Id == CurrentChestId).CellsNumber : 0;
            allChestsCellsNumber = 0;
            foreach (BankChestData chestData in chestList)
            {
                allChestsCellsNumber += chestData.CellsNumber;
            }
        }

        private void UpdateCapacityText()
        {
            IRawLocalizationDataProvider localization = convergence.Ask<IRawLocalizationDataProvider>();
            string rawHint = localization.GetLocalizedString("building.capacity_hint");
            // The same localized template is filled twice. For example, 12 items in a chest with
            // 20 cells turns %CURRENT% into 12 and %TOTAL% into 20.
            string allChestsText = rawHint
                .Replace("%CURRENT%", allChestsItemsCount.ToString())
                .Replace("%TOTAL%", allChestsCellsNumber.ToString());
            string selectedChestText = rawHint
                .Replace("%CURRENT%", selectedChestItemsCount.ToString())
                .Replace("%TOTAL%", selectedChestCellsNumber.ToString()); ;
            CapacityHinter.GetModel().Text = isAllBanksFilterActive ? allChestsText : selectedChestText;
        }

        private void UpdateFreeSlots()
        {
            // Placeholder slots are always destroyed and rebuilt from scratch. In the all-banks
            // view, the free count comes from the current chest. For example, 20 cells and 12
            // items give 8 empty slots; a zero or negative difference gives none.
            slots.ForEach(Destroy);
            slots.Clear();
            int content = isAllBanksFilterActive ? currentChestCellsNumber - currentChestItemsCount : 
                selectedChestCellsNumber - selectedChestItemsCount;
            for (int i = 0; i < content; i++)
            {
                slots.Add(Instantiate(slotPrefab, cellsContainer.transform));
            }
        }

        private void UpdateAddSlotButton()
        {
            // The button is destroyed and recreated on every update, so only one listener is ever
            // attached.
            if (addSlotButton != null)
            {
                Destroy(addSlotButton.gameObject);
                addSlotButton = null;
            }
            if (isAllBanksFilterActive)
            {
                return;
            }
            // The button appears only in the single-chest view of the current chest, and only when
            // buying cells costs something.
            if (!isAllBanksFilterActive && SelectedChestId == CurrentChestId && buyNewCellsPrice > 0)
            {
                addSlotButton = Instantiate(addSlotButtonPrefab, cellsContainer.transform).GetComponent<Button>();
                addSlotButton.onClick.AddListener(() =>
                { 
                    // If more than one cell can be bought at once, the bulk purchase window opens;
                    // otherwise the single-cell window opens. Both call SendBuyCell on
                    // confirmation.
                    if (buyNewCellsQuantity > 1)
                    {
                        GameObject window = uiManager.OpenArbitraryUi(Uis.BuyBankChestCellsBulk);
                        window.GetComponent<BuyBankChestCellsBulkWindowCompound>().Setup(buyNewCellsQuantity, buyNewCellsPrice, SendBuyCell);
                    }
                    else
                    {
                        GameObject window = uiManager.OpenArbitraryUi(Uis.BuyBankChestCell);
                        window.GetComponent<BuyBankChestCellWindowCompound>().Setup(buyNewCellsPrice, SendBuyCell);
                    }
                });
            }
        }

        /// <summary>
        /// The item is removed from the map, the list and the pool, in that order, so no stale key
        /// is left behind for filtering or counting.
        /// </summary>
        private void RemoveItem(long itemId)
        {
            IItem item = items.Find(item => item.Model.Id == itemId);
            itemToChestId.Remove(item);
            items.Remove(item);
            itemsFactory.ReturnItemToPool(item);
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see later additions and removals.
        /// </summary>
        internal List<IItem> GetAllItems() => items;

        /// <summary>
        /// A deposit whose new id matches a loaded item only increases that item's amount.
        /// Otherwise, a copy of the deposited model's full data is given the new id and amount and
        /// added as a new view. In the all-banks view it goes to the current chest, otherwise to
        /// the selected chest.
        /// </summary>
        public void HandleItemDepositedToBankChest(IItemModel itemModel, long newItemId, int amount)
        {
            IItem item = items.Find(item => item.Model.Id == newItemId);
            if (item != null)
            {
                item.Model.Amount += amount;
            }
            else
            {
                IFullItemData fullItemData = itemModel.GetFullDataCopy();
                fullItemData.Id = newItemId;
                fullItemData.Amount = amount;
                IItemModel newItemModel = itemModelsFactory.ProduceEmptyModel();
                newItemModel.PopulateFromFullData(fullItemData);
                AddItem(newItemModel, isAllBanksFilterActive ? CurrentChestId : SelectedChestId);
                RecalculateItemsCount();
                ProcessFilters();
                UpdateSupplementaryItemDatas();
                UpdateCapacityText();
                UpdateFreeSlots();
                UpdateAddSlotButton();
            }
        }

        /// <summary>
        /// The second parameter is ignored; the item is found by the model's own id.
        /// </summary>
        public void HandleItemWithdrawnFromBankChest(IItemModel itemModel, long _, int amount)
        {
            IItem item = items.Find(item => item.Model.Id == itemModel.Id);
            // If more remains than is withdrawn, only the amount drops. Withdrawing the full
            // amount or more removes the view and refreshes the counts and slots.
            if (item.Model.Amount > amount)
            {
                item.Model.Amount -= amount;
            }
            else
            {
                RemoveItem(itemModel.Id);
                RecalculateItemsCount();
                UpdateCapacityText();
                UpdateFreeSlots();
                UpdateAddSlotButton();
            }
        }

        public int GetChestIdOfItem(IItemModel itemModel)
        {
            // A linear search by model id. If the item is not found, the default pair gives chest
            // id 0.
            return itemToChestId.ToList().Find(pair => pair.Key.Model.Id == itemModel.Id).Value;
        }

        private void HandleCellBought(XDocument xDocument)
        {
            string error = xDocument?.Root?.Attribute("error")?.Value;
            // The string "0" means success, and the player model is then refreshed. With a real
            // current chest, the new cell count, price and quantity are applied locally; with
            // chest id 0, the whole tab is reloaded instead. Any other error value is shown as a
            // message.
            if (error == "0")
            {
                convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                if (CurrentChestId != 0)
                {
                    int.TryParse(xDocument.Root.Attribute("new_cell_cost")?.Value, out int cellCost);
                    int.TryParse(xDocument.Root.Attribute("new_cells_quantity")?.Value, out int cellQuantity);
                    chestList.Find(data => data.Id == CurrentChestId).CellsNumber = int.Parse(xDocument.Root?.Attribute("cells_num")?.Value ?? 
                        "0");
                    buyNewCellsPrice = cellCost;
                    buyNewCellsQuantity = cellQuantity;
                    UpdateCellsNumber();
                    UpdateCapacityText();
                    UpdateFreeSlots();
                    UpdateAddSlotButton();
                }
                else
                {
                    LoadChestTabContentData();
                }
            }
            else
            {
                convergence.Ask<IMessageDisplay>().ShowMessage(error);
            }
        }

        public IBankChestContentModel GetModel()
        {
            // This component serves as its own content model.
            return this;
        }
    }
}

/*
 * Shows the shop window and turns the player's clicks and filter changes into events for its
 * controller. Initialize has to run before SetModels: the first tab's activation at the end of
 * SetModels is handled by the tab-group listener that Initialize adds, and UpdateItems uses the
 * factory that Initialize stores. Filter and money state live in the model. The view reads them
 * back after every change, and each refresh rebuilds every card: the old cards go back to the
 * pool, and new ones are made for the active tab's items that pass PassesFilters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.Pool.Abstractions;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.Shop;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.Shop.Items;
using Prividex.Code.Modules.UI.Shop.Tabs;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Shop.Instance
{
    /// <summary>
    /// The shop window's view: the title, a tab per shop tab, the player's (or the clan's) money in the shop's currency,
    /// the filters, and a card per item of the active tab that passes them. It tells its controller what the player does.
    /// </summary>
    internal class ShopInstanceView : MonoBehaviour
    {
        /// <summary>
        /// The registry that UpdateItems asks for the IPool the old cards are returned to.
        /// </summary>
        [SerializeField] private AbstractConvergence convergence;
        [SerializeField] private ShopInstanceBindings bindings;

        /// <summary>
        /// Raised only when a known tab other than the current one becomes active, after its cards
        /// have been built.
        /// </summary>
        internal event Action<ShopTabModel> OnTabActivated;
        /// <summary>
        /// Each card built in UpdateItems forwards its clicked item model here.
        /// </summary>
        internal event Action<IItemModel> OnBodyItemClick;
        internal event Action OnDiscountsButtonClick;
        internal event Action<bool> OnPriceFilterChange;
        internal event Action<bool> OnLevelFilterChange;
        internal event Action<string> OnSearchFilterChange;
        internal event Action<bool> OnUseClanMoneyFilterChange;
        /// <summary>
        /// Carries the toggle's rarity, read once in Initialize, together with the toggle's new
        /// state.
        /// </summary>
        internal event Action<ItemTags, bool> OnRarityFilterChange;
        internal event Action OnClearFiltersButtonClick;

        private IShopItemsFactory itemsFactory;
        private ShopInstanceModel model;
        private IPlayerModel playerModel;
        /// <summary>
        /// Null until the first tab activation; until then UpdateItems builds no cards and the
        /// discounts button stays hidden.
        /// </summary>
        private ShopTabModel activeTab;
        /// <summary>
        /// Maps each instantiated Tab component to its model, so that a Tab reported by the tab
        /// group can be resolved; a Tab missing from it is ignored.
        /// </summary>
        private readonly Dictionary<Tab, ShopTabModel> tabs = new Dictionary<Tab, ShopTabModel>();
        /// <summary>
        /// The card objects now shown, kept so that the next UpdateItems can return them to the
        /// pool.
        /// </summary>
        private readonly List<GameObject> cards = new List<GameObject>();

        /// <summary>
        /// Every call adds the listeners again, so calling it twice would raise each event twice.
        /// </summary>
        internal void Initialize(IShopItemsFactory shopItemsFactory)
        {
            itemsFactory = shopItemsFactory;
            bindings.DiscountsButton.onClick.AddListener(() => OnDiscountsButtonClick?.Invoke());
            bindings.PriceFilter.onValueChanged.AddListener(value => OnPriceFilterChange?.Invoke(value));
            bindings.LevelFilter.onValueChanged.AddListener(value => OnLevelFilterChange?.Invoke(value));
            bindings.UseClanMoneyFilter.onValueChanged.AddListener(value => OnUseClanMoneyFilterChange?.Invoke(value));
            bindings.SearchFilter.onValueChanged.AddListener(value => OnSearchFilterChange?.Invoke(value));
            foreach (Toggle toggle in bindings.RarityFilterToggles)
            {
                // The tag is copied into a local for each toggle, so each listener reports its own
                // toggle's rarity.
                ItemTags rarity = toggle.GetComponent<IItemTagImplementation>().ItemTag;
                toggle.onValueChanged.AddListener(value => OnRarityFilterChange?.Invoke(rarity, value));
            }
            bindings.CleanFiltersButton.onClick.AddListener(() => OnClearFiltersButtonClick?.Invoke());
            bindings.TabGroup.OnTabActivation += tab =>
            {
                // Unknown tabs and a second click on the current tab are ignored, so neither one
                // rebuilds the cards or raises OnTabActivated.
                if (!tabs.TryGetValue(tab, out ShopTabModel tabModel) || tabModel == activeTab) return;
                activeTab = tabModel;
                UpdateItems();
                OnTabActivated?.Invoke(tabModel);
            };
        }

        internal void SetModels(ShopInstanceModel shopModel, IPlayerModel currentPlayerModel)
        {
            model = shopModel;
            playerModel = currentPlayerModel;
            bindings.TitleField.text = model.Title;
            // Only the money root that matches the shop mode stays active; for example, a Premium
            // shop shows PlayerPremiumsRoot and hides the coins and teeth roots.
            bindings.PlayerCoinsRoot.SetActive(model.ShopMode == ShopModes.Regular);
            bindings.PlayerPremiumsRoot.SetActive(model.ShopMode == ShopModes.Premium);
            bindings.PlayerTeethRoot.SetActive(model.ShopMode == ShopModes.Teeth);
            bindings.ClanMoneyToggleRoot.SetActive(model.AllowClanPurchases);
            bindings.AllMoneyDisplay.SetActive(model.IsPayItemsOpen);

            // Changes to tabs other than the active one are ignored here; they appear when that
            // tab is activated and UpdateItems runs.
            model.OnTabNewItemsList += tab => { if (tab == activeTab) UpdateItems(); };
            model.OnTabNewDiscountsList += tab => { if (tab == activeTab) UpdateDiscountsButton(); };
            model.OnFiltersChange += () => { UpdateFilters(); UpdateMoney(); UpdateItems(); };
            model.OnClanMoneyChange += UpdateMoney;
            model.OnPayItemsStateChange += () => bindings.AllMoneyDisplay.SetActive(model.IsPayItemsOpen);
            // A change to the player also rebuilds the cards, because the level and price filters
            // compare items against the player's level and money.
            playerModel.OnAllChanged += () => { UpdateMoney(); UpdateItems(); };

            foreach (ShopTabModel tabModel in model.GetTabsList())
            {
                GameObject tabObject = Instantiate(bindings.TabPrefab, bindings.TabsContainer.transform);
                tabObject.name = tabModel.Id;
                tabObject.GetComponent<ShopTabBindings>().NameField.text = tabModel.Name;
                Tab tab = tabObject.GetComponent<Tab>();
                tabs.Add(tab, tabModel);
                tab.TabGroup = bindings.TabGroup;
            }

            // Sets the starting controls, money and discounts button. With no tabs, nothing is
            // activated and no cards are built here.
            UpdateFilters();
            UpdateMoney();
            UpdateDiscountsButton();
            // The first tab opens the shop: activating it loads its items.
            tabs.Keys.FirstOrDefault()?.Activate();
        }

        private void UpdateFilters()
        {
            // The WithoutNotify setters keep these writes from raising the filter events, which
            // would otherwise send the model's own values back to the controller.
            bindings.PriceFilter.SetIsOnWithoutNotify(model.PriceFilterValue);
            bindings.LevelFilter.SetIsOnWithoutNotify(model.LevelFilterValue);
            bindings.UseClanMoneyFilter.SetIsOnWithoutNotify(model.UseClanMoneyFilterValue);
            bindings.SearchFilter.SetTextWithoutNotify(model.SearchFilterValue);
            foreach (Toggle toggle in bindings.RarityFilterToggles)
            {
                toggle.SetIsOnWithoutNotify(model.GetRarityFilterValue(toggle.GetComponent<IItemTagImplementation>().ItemTag));
            }
        }

        /// <summary>The player's money, or the clan's while clan money is used.</summary>
        private void UpdateMoney()
        {
            // The player and clan money roots are exclusive, and the clan money filter picks which
            // one shows.
            bindings.PlayerMoneyRoot.SetActive(!model.UseClanMoneyFilterValue);
            bindings.ClanMoneyRoot.SetActive(model.UseClanMoneyFilterValue);
            // Clan premiums are shown divided by 100, the same scale PassesFilters uses when it
            // compares premium prices with clan money.
            bindings.ClanMoneyView?.UpdateFromValues(model.ClanCoins, model.ClanPremiums / 100, 0, 0);
            // Each player root gets its amount in the slot for its currency and zero in the rest;
            // ?. skips a root that has no IGeneralMoneyView.
            bindings.PlayerCoinsRoot.GetComponent<IGeneralMoneyView>()?.UpdateFromValues(playerModel.CoinsTotal, 0, 0, 0);
            bindings.PlayerPremiumsRoot.GetComponent<IGeneralMoneyView>()?.UpdateFromValues(0, playerModel.PremiumMoney, 0, 0);
            bindings.PlayerTeethRoot.GetComponent<IGeneralMoneyView>()?.UpdateFromValues(0, 0, playerModel.TeethTotal, 0);
        }

        private void UpdateDiscountsButton()
        {
            // Shown only while a tab is active and that tab's discounts list has at least one
            // entry.
            bindings.DiscountsButton.gameObject.SetActive(activeTab != null && activeTab.DiscountsListCopy.Any());
        }

        /// <summary>The active tab's items that pass the filters, a card each, in the tab's order.</summary>
        private void UpdateItems()
        {
            IPool pool = convergence.Ask<IPool>();
            // Every previous card goes back to the pool before new ones are made, so the container
            // holds only the current result.
            cards.ForEach(pool.CollectGameObjectToPool);
            cards.Clear();
            UpdateDiscountsButton();
            // With no active tab the list is empty, so only the no-items indicator shows.
            List<IItemModel> shown = activeTab?.ItemsListCopy.Where(PassesFilters).ToList() ?? new List<IItemModel>();
            foreach (IItemModel itemModel in shown)
            {
                IItem item = itemsFactory.ProduceShopItemFromPool(itemModel, bindings.ItemsContainer.transform);
                // The card component is looked up on the produced item or one of its parents, and
                // that card's object is what gets stored and later pooled.
                ShopItemViewExtension card = item.GameObject.GetComponentInParent<ShopItemViewExtension>();
                card.Run(itemsFactory, model.ShopMode, model, itemModel);
                card.OnClick += clicked => OnBodyItemClick?.Invoke(clicked);
                cards.Add(card.gameObject);
            }
            bindings.NoItemsIndicator.SetActive(!shown.Any());
        }

        private bool PassesFilters(IItemModel itemModel)
        {
            // When no rarity is active, every rarity passes; otherwise the item needs at least one
            // of the active rarities.
            List<ItemTags> rarities = model.GetActiveRarityFilters();
            if (rarities.Any() && !rarities.Any(itemModel.CheckTag)) return false;
            // The search is a case-insensitive substring match on the title, and a null title
            // counts as empty; for example, "Sword" matches "Old sword".
            if (!string.IsNullOrEmpty(model.SearchFilterValue)
                && (itemModel.Title ?? "").IndexOf(model.SearchFilterValue, StringComparison.OrdinalIgnoreCase) < 0) return false;
            // With the level filter on, items whose minimum level is above the player's level are
            // hidden; an equal level passes.
            if (model.LevelFilterValue && itemModel.LevelMinimum > playerModel.Level) return false;
            if (!model.PriceFilterValue) return true;
            // The price filter keeps what the money shown can pay for.
            bool clan = model.UseClanMoneyFilterValue;
            // Teeth has no clan branch and always uses the player's teeth, and any other mode
            // passes. For example, in a Regular shop with clan money off, CostCoins 50 against
            // CoinsTotal 50 passes, because the test is <=.
            return model.ShopMode switch
            {
                ShopModes.Regular => itemModel.CostCoins <= (clan ? model.ClanCoins : playerModel.CoinsTotal),
                ShopModes.Premium => itemModel.CostPremiums <= (clan ? model.ClanPremiums / 100 : playerModel.PremiumMoney),
                ShopModes.Teeth => itemModel.CostTeeth <= playerModel.TeethTotal,
                _ => true,
            };
        }
    }
}

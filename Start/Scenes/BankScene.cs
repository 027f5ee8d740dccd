using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prividex.Code.Common.EnumsAndConstants.Bank;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.Bank;
using Prividex.Code.Modules.UI.Bank.SubUis;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Modules.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.SimpleHint;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ItemsContainerSorting = Prividex.Code.Modules.UI.ItemsContainerSorting.ItemsContainerSorting;

namespace Start.Scenes
{
    /// <summary>
    /// The bank (013): its main controller, which opens the bank with the inventory when the game enters the bank, and
    /// the windows in their plainest form: the bank (the tabs the main data names: the chests, the safe, the services;
    /// the inventory, whose items go in by their context button and come out by theirs) and its dialogs (a chest's cells,
    /// the safe's cell, the extended access, the exchange).
    /// </summary>
    internal static class BankScene
    {
        private static (string, object) Convergence => ("convergence", Boot.Registry);

        public static void Build()
        {
            SceneBuilder.Add<BankMainController>("Bank", Convergence);
            Bank();

            var cell = ViewBuilder.Prefab<BuyBankChestCellWindowCompound>("BuyBankChestCell", Convergence, ("moneyView", Money("moneyView")));
            AuctionScene.Closable(Own(cell, "moneyView"), Uis.BuyBankChestCell, UiLayers.Overlay);
            var cells = ViewBuilder.Prefab<BuyBankChestCellsBulkWindowCompound>("BuyBankChestCellsBulk", Convergence, ("moneyView", Money("moneyView")));
            SceneBuilder.Get<TextMeshProUGUI>(cells, "termField").text = "Buy %1 cells?";
            AuctionScene.Closable(Own(cells, "moneyView"), Uis.BuyBankChestCellsBulk, UiLayers.Overlay);
            var safeCell = ViewBuilder.Prefab<BuyBankSafeCellWindowCompound>("BuyBankSafeCell", Convergence,
                ("premiumMoneyView", Money("premiumMoneyView")), ("articuleMoneyView", Money("articuleMoneyView")));
            var currencies = safeCell.gameObject.AddComponent<ToggleGroup>();
            foreach (var toggle in new[] { "premiumMoneyToggle", "articuleMoneyToggle" }) SceneBuilder.Get<Toggle>(safeCell, toggle).group = currencies;
            AuctionScene.Closable(Own(safeCell, "premiumMoneyView", "articuleMoneyView"), Uis.BuyBankSafeCell, UiLayers.Overlay);
            var access = ViewBuilder.Prefab<BuyBankExtendedAccessWindowCompound>("BuyBankExtendedAccess", Convergence, ("moneyView", Money("moneyView")));
            SceneBuilder.Get<TextMeshProUGUI>(access, "termField").text = "Extended access for %1 days?";
            AuctionScene.Closable(Own(access, "moneyView"), Uis.BuyBankExtendedAccess, UiLayers.Overlay);
            var exchange = ViewBuilder.Prefab<BankExchangeWindowCompound>("BankExchange", Convergence,
                ("premiumMoneyView", Money("premiumMoneyView")), ("coinsMoneyView", Money("coinsMoneyView")));
            AuctionScene.Closable(Own(exchange, "premiumMoneyView", "coinsMoneyView"), Uis.BankExchange, UiLayers.Overlay);
        }

        /// <summary>The bank window: its tabs with their contents, the inventory beside them, the transfer between the two.</summary>
        private static void Bank()
        {
            var window = ViewBuilder.Prefab<BankDataTransceiver>("Bank", Convergence);
            var tabs = ViewBuilder.Build<MyHorizontalLayoutGroup>("tabs", window.transform);
            ViewBuilder.Ui(tabs.gameObject);
            var group = tabs.gameObject.AddComponent<TabGroup>();
            var chest = Chest(window.transform);
            var safe = Safe(window.transform);
            var services = Services(window.transform);
            var bindingType = typeof(BankWindowCompound).GetNestedType("TabBinding", BindingFlags.NonPublic);
            var tabsBindings = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(bindingType));
            foreach (var (name, content) in new (BankTabNames, Component)[] { (BankTabNames.Chest, chest), (BankTabNames.Safe, safe), (BankTabNames.Services, services) })
            {
                var binding = Activator.CreateInstance(bindingType);
                SceneBuilder.Set(binding, "tabName", name);
                SceneBuilder.Set(binding, "tab", ViewBuilder.Build<Tab>(name + "Tab", tabs.transform, ("tabGroup", group), ("bringToFrontOnActivation", true),
                    ("linkActivityWithThese", new List<GameObject> { content.transform.parent.gameObject })));
                tabsBindings.Add(binding);
            }
            var bank = window.gameObject.AddComponent<BankWindowCompound>();
            foreach (var (field, value) in new[] { Convergence, ("tabsLayoutGroup", tabs), ("tabGroup", group), ("tabsBindings", (object)tabsBindings) })
                SceneBuilder.Set(bank, field, value);
            SceneBuilder.Set(window.gameObject.AddComponent<BankWithInventoryCloseCallResponder>(), Convergence.Item1, Boot.Registry);

            var inventory = ItemsScene.Inventory(window.transform);
            SceneBuilder.Set(inventory, "requestItemsFor", InventoryRequestVariants.Bank);
            var transfer = window.gameObject.AddComponent<BankItemsTransferCompound>();
            foreach (var (field, value) in new[] { Convergence, ("inventory", inventory), ("chest", chest), ("safe", (object)safe) })
                SceneBuilder.Set(transfer, field, value);
            AuctionScene.Closable(window, Uis.BankWithInventory, UiLayers.Regular, true);
        }

        /// <summary>The chests: the chest picked in the dropdown (or all), its cells and items, the filters, a cell to buy, sorting.</summary>
        private static BankChestContentCompound Chest(Transform window)
        {
            var content = Content("Chest", window);
            var wrapper = Plain<BankChestSortableContainerWrapper>("sortable", content);
            var chest = ViewBuilder.Build<BankChestContentCompound>("chest", content, Convergence, ("rarityFilterToggles", Rarities(content)),
                ("slotPrefab", Slot()), ("addSlotButtonPrefab", AddSlot()), ("sortableItemsContainer", wrapper));
            Sorting(wrapper, chest);
            return Hinted(chest);
        }

        /// <summary>The safe: its cells and items, the filters, a cell to buy (crystals or articules), sorting.</summary>
        private static BankSafeContentCompound Safe(Transform window)
        {
            var content = Content("Safe", window);
            var wrapper = Plain<BankSafeSortableContainerWrapper>("sortable", content);
            var safe = ViewBuilder.Build<BankSafeContentCompound>("safe", content, Convergence, ("rarityFilterToggles", Rarities(content)),
                ("slotPrefab", Slot()), ("addSlotButtonPrefab", AddSlot()));
            Sorting(wrapper, safe);
            return Hinted(safe);
        }

        /// <summary>The services: the exchange of crystals for coins and the extended access, bought or prolonged.</summary>
        private static BankServicesContentCompound Services(Transform window)
        {
            var services = ViewBuilder.Build<BankServicesContentCompound>("services", Content("Services", window), Convergence,
                ("exchangeQuoteMoneyBar", Money("exchangeQuoteMoneyBar")), ("extendedAccessPurchasePriceMoneyBar", Money("extendedAccessPurchasePriceMoneyBar")));
            Own(services, "exchangeQuoteMoneyBar", "extendedAccessPurchasePriceMoneyBar");
            SceneBuilder.Get<TextMeshProUGUI>(services, "extendedAccessPurchaseTermText").text = "For %1 days";
            SceneBuilder.Get<TextMeshProUGUI>(services, "extendedAccessExpiryText").text = "%d d %h h %m m left";
            SceneBuilder.Get<TextMeshProUGUI>(services, "extendedAccessProlongationTermText").text = "Prolong by %1 days";
            // The purchase's and the prolongation's parts inside the root the view shows for each, so the other's templates stay hidden.
            T Field<T>(string field) => SceneBuilder.Get<T>(services, field);
            ShopScene.Under(Field<GameObject>("extendedAccessPurchaseRoot"), Field<TextMeshProUGUI>("extendedAccessPurchaseTermText"),
                Field<GameObject>("extendedAccessPurchasePriceMoneyBar").transform, Field<Button>("purchaseExtendedAccessButton"));
            ShopScene.Under(Field<GameObject>("extendedAccessProlongationRoot"), Field<TextMeshProUGUI>("extendedAccessExpiryText"),
                Field<TextMeshProUGUI>("extendedAccessProlongationTermText"), Field<Button>("purchaseExtendedAccessProlongationButton"));
            return services;
        }

        private static Transform Content(string name, Transform window)
        {
            var content = new GameObject(name);
            content.SetActive(false);
            content.transform.SetParent(window, false);
            return content.transform;
        }

        private static List<Toggle> Rarities(Transform content) => new[] { ItemTags.Rarity1, ItemTags.Rarity2, ItemTags.Rarity3, ItemTags.Rarity4, ItemTags.Rarity5, ItemTags.Rarity6 }
            .Select(tag =>
            {
                var toggle = ViewBuilder.Build<Toggle>(tag.ToString(), content);
                SceneBuilder.Set(toggle.gameObject.AddComponent<ItemTagImplementation>(), "itemTag", tag);
                return toggle;
            }).ToList();

        private static GameObject Slot() => ViewBuilder.Prefab<RectTransform>("Slot").gameObject;

        private static GameObject AddSlot()
        {
            var button = ViewBuilder.Prefab<Button>("AddSlot");
            return ViewBuilder.Ui(button.gameObject).gameObject;
        }

        /// <summary>The capacity line is a simple hint on its object.</summary>
        private static T Hinted<T>(T content) where T : Component
        {
            SceneBuilder.Get<GameObject>(content, "capacityHinter").AddComponent<SimpleHintInvoker>();
            return content;
        }

        /// <summary>A component on its own object, its fields left to the caller (the sortable wrapper and its content name each other).</summary>
        private static T Plain<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>The contents' drag-sort: the sortable wrapper over the content's cells, its sort toggle and scroll view.</summary>
        private static void Sorting(Component wrapper, Component content)
        {
            SceneBuilder.Set(wrapper, "convergence", Boot.Registry);
            SceneBuilder.Set(wrapper, "controller", content);
            // The cells in a grid of five columns, in a viewport of ten rows.
            var scroll = ViewBuilder.Build<MyScrollRect>("scroll", content.transform);
            scroll.viewport = ViewBuilder.Ui(scroll.gameObject);
            scroll.viewport.pivot = new Vector2(0, 1);
            scroll.viewport.sizeDelta = new Vector2(500, 1000);
            scroll.content = ViewBuilder.Ui(SceneBuilder.Get<GameObject>(content, "cellsContainer"));
            scroll.content.pivot = new Vector2(0, 1);
            scroll.content.gameObject.AddComponent<GridLayoutGroup>().constraintCount = 5;
            ViewBuilder.Build<ItemsContainerSorting>("sorting", content.transform, ("convergenceScriptableObject", Boot.Registry),
                ("itemsContainer", wrapper), ("sortToggle", ViewBuilder.Build<Toggle>("sortToggle", content.transform)), ("scrollRect", scroll),
                ("sortPlaceIndicatorPrefab", ViewBuilder.Prefab<RectTransform>("SortPlaceIndicator").gameObject));
        }

        private static GameObject Money(string name) => ViewBuilder.Prefab<GeneralMoneyView>(name).gameObject;

        /// <summary>Puts the money bars the view's fields name (built asleep beside it) under the view.</summary>
        private static T Own<T>(T view, params string[] fields) where T : Component
        {
            foreach (var field in fields) SceneBuilder.Get<GameObject>(view, field).transform.SetParent(view.transform, false);
            return view;
        }
    }
}

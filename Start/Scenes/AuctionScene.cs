using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.AuctionHouse;
using Prividex.Code.Modules.UI.AuctionHouse.BirjaNewEntryContent;
using Prividex.Code.Modules.UI.AuctionHouse.BirjaSellInstance;
using Prividex.Code.Modules.UI.AuctionHouse.MakeBid;
using Prividex.Code.Modules.UI.AuctionHouse.NewLotContent;
using Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent;
using Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot;
using Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Pagination;
using Prividex.Code.Modules.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The auction house (010): its launcher, which opens the auction when the game enters it, and the windows in their
    /// plainest form: the auction (a tab for each list: all lots, favourites, the player's bids, the player's lots, a new
    /// lot from the inventory, the exchange's buy orders, the player's own, a new one), the bid or buyout, the sale to a
    /// buy order.
    /// </summary>
    internal static class AuctionScene
    {
        /// <summary>The lists' level filter runs up to this level.</summary>
        private const int MaximumLevel = 100;

        public static void Build()
        {
            SceneBuilder.Add<AuctionHouseLaunchController>("AuctionHouse", ("prefab", Auction()));

            var bid = ViewBuilder.Prefab<AuctionMakeBidBindings>("bindings", ("item", ItemView()), ("currentBidCoinsDisplay", Money("currentBidCoins")),
                ("taxCoinsDisplay", Money("taxCoins")), ("currentBidCrystalsDisplay", Money("currentBidCrystals")), ("taxCrystalsDisplay", Money("taxCrystals")),
                ("activeIfBuyoutMode", new List<GameObject>()), ("activeIfBidMode", new List<GameObject>()),
                ("activeIfCoinsMode", new List<GameObject>()), ("activeIfCrystalsMode", new List<GameObject>()));
            Own(bid, "item", "currentBidCoinsDisplay", "taxCoinsDisplay", "currentBidCrystalsDisplay", "taxCrystalsDisplay");
            SceneBuilder.Get<TextMeshProUGUI>(bid, "sellerNicknameField").text = "%name [%level]";
            Closable(Own(ViewBuilder.Prefab<AuctionMakeBid>("AuctionMakeBid", ("bindings", bid)), "bindings"), Uis.AuctionMakeBid, UiLayers.Overlay);

            var sell = ViewBuilder.Prefab<BirjaSellBindings>("bindings", ("item", ItemView()), ("moneyCoinsDisplay", Money("moneyCoins")),
                ("taxCoinsDisplay", Money("taxCoins")));
            Own(sell, "item", "moneyCoinsDisplay", "taxCoinsDisplay");
            SceneBuilder.Get<TextMeshProUGUI>(sell, "buyerNicknameField").text = "%name% [%level%]";
            Closable(Own(ViewBuilder.Prefab<BirjaSell>("BirjaSell", ("bindings", sell)), "bindings"), Uis.BirjaSell, UiLayers.Overlay);
        }

        /// <summary>
        /// The auction window: its paths provider first (the lists ask for it as they wake), the controller and view over
        /// the bindings, the tabs in their order and their contents, the exit through the server on close.
        /// </summary>
        private static AbstractUiConfig Auction()
        {
            var window = ViewBuilder.Prefab<AuctionInstancePathsProvider>("Auction");
            var tabs = Part(ViewBuilder.Build<MyHorizontalLayoutGroup>("tabs", window.transform));
            var group = tabs.gameObject.AddComponent<TabGroup>();
            var contents = new List<Component>
            {
                Content(AuctionUnifiedContentTypes.AllLots, window.transform), Content(AuctionUnifiedContentTypes.FavoriteLots, window.transform),
                Content(AuctionUnifiedContentTypes.MyBets, window.transform), Content(AuctionUnifiedContentTypes.MyLots, window.transform),
                NewLot(window.transform), Content(AuctionUnifiedContentTypes.AllBirjaEntries, window.transform),
                Content(AuctionUnifiedContentTypes.MyBirjaEntries, window.transform), NewEntry(window.transform)
            };
            var tabsInOrder = contents.Select((content, i) => ViewBuilder.Build<Tab>(content.name + "Tab", tabs.transform, ("tabGroup", group),
                ("isActive", i == 0), ("linkActivityWithThese", new List<GameObject> { content.gameObject }))).ToList();
            var bindings = ViewBuilder.Build<AuctionInstanceBindings>("bindings", window.transform, ("premiumRootObjects", new List<GameObject>()),
                ("coinRootObjects", new List<GameObject>()), ("tabsInOrder", tabsInOrder), ("tabsLayouts", new List<MyHorizontalOrVerticalLayoutGroup> { tabs }),
                ("tabsLayoutsRectTransforms", new List<RectTransform> { tabs.GetComponent<RectTransform>() }),
                ("addLotTab", tabsInOrder[4].gameObject), ("clanCoinsMoneyDisplay", Money("clanCoins")), ("clanCrystalsMoneyDisplay", Money("clanCrystals")));
            Own(bindings, "clanCoinsMoneyDisplay", "clanCrystalsMoneyDisplay");
            // The player's money in the layout the view shows while no clan money is used, in the auction's currency.
            var playerMoney = ShopScene.Money("playerMoney", bindings.PlayerMoneyLayout.transform);
            Add<CurrentPlayerMoney>(playerMoney, ("view", playerMoney));
            bindings.CoinRootObjects.Add(SceneBuilder.Get<GameObject>(playerMoney, "coinGroup"));
            bindings.PremiumRootObjects.Add(SceneBuilder.Get<GameObject>(playerMoney, "premiumGroup"));
            playerMoney.ShowTeethGroup = playerMoney.ShowArticuleGroup = false;
            var view = Add<AuctionInstanceView>(window, ("bindings", bindings));
            Add<AuctionInstanceController>(window, ("bindings", bindings), ("view", view),
                ("auctionModelReceivers", contents.SelectMany(content => content.GetComponentsInChildren<AuctionModelAbstractReceiver>(true)).ToList()));
            Add<AuctionTabsSorter>(window, ("bindings", bindings));
            window.gameObject.AddComponent<AuctionInstanceCloseHandler>();
            return Closable(window, Uis.Auction, UiLayers.Regular, true);
        }

        /// <summary>
        /// A list (lots or buy orders): filters (search, rarity, level, category tree, sort, in stock), the rows made from
        /// the lot prefab, the pages, the refresh button.
        /// </summary>
        private static AuctionUnifiedContentController Content(AuctionUnifiedContentTypes type, Transform parent)
        {
            var content = new GameObject(type.ToString());
            content.SetActive(false);
            content.transform.SetParent(parent, false);
            var category = ViewBuilder.Prefab<AuctionUnifiedContentCategoryView>("Category");
            var rarities = new[] { ItemTags.Rarity1, ItemTags.Rarity2, ItemTags.Rarity3, ItemTags.Rarity4, ItemTags.Rarity5, ItemTags.Rarity6 }
                .Select(tag => Tagged(ViewBuilder.Build<Toggle>(tag.ToString(), content.transform), tag)).ToList();
            var bindings = ViewBuilder.Build<AuctionUnifiedContentBindinds>("bindings", content.transform, ("auctionContents", new List<GameObject>()),
                ("birjaContents", new List<GameObject>()), ("rarityFilterToggles", rarities), ("lotPrefab", Lot().gameObject),
                ("categoriesNestingConfig", SceneBuilder.Asset<AuctionCategoriesNestingConfig>(("categoriesPrefabsByNestingLevel", new[] { category }))));
            var sorts = bindings.gameObject.AddComponent<ToggleGroup>();
            bindings.SortOnTimeToggle.group = sorts;
            bindings.SortOnPriceToggle.group = sorts;
            bindings.SortOnTimeToggle.isOn = true;
            var pages = ViewBuilder.Build<AuctionContentPaginationView>("pages", content.transform);
            var view = Add<AuctionUnifiedContentView>(content, ("bindings", bindings), ("paginationView", pages));
            var controller = Add<AuctionUnifiedContentController>(content, ("type", type), ("contentView", view), ("maximumLevel", MaximumLevel), ("bindings", bindings));
            bindings.RefreshButton.onClick.AddListener(controller.Submit);
            return controller;
        }

        /// <summary>A row: the item, its title, category, level, owner and bidder, prices, time left and the row's buttons.</summary>
        private static AuctionLotBindings Lot()
        {
            var bindings = ViewBuilder.Prefab<AuctionLotBindings>("Lot", ("item", ItemView()),
                ("bidMoneyDisplay", Money("bidMoney")), ("buyoutMoneyDisplay", Money("buyoutMoney")), ("pricePerPieceMoneyDisplay", Money("pricePerPieceMoney")),
                ("activeWhileBright", new List<GameObject>()), ("activeWhileDark", new List<GameObject>()), ("birjaInStockAllColor", Color.green));
            Own(bindings, "item", "bidMoneyDisplay", "buyoutMoneyDisplay", "pricePerPieceMoneyDisplay");
            bindings.OwnerTextField.text = "%name [%level]";
            bindings.LotBuyerTextField.text = "%name [%level]";
            var view = Add<AuctionLotView>(bindings.gameObject, ("bindings", bindings));
            // A new buy order's search result is picked by a tap on its row.
            bindings.gameObject.AddComponent<Button>().onClick.AddListener(view.HandleBirjaNewEntrySearchResultLotClick);
            return bindings;
        }

        /// <summary>The new lot: the inventory to pick the item from, the lots' number, prices and lifetime, the tax.</summary>
        private static AuctionNewLotContent NewLot(Transform parent)
        {
            var content = new GameObject("NewLot");
            content.SetActive(false);
            content.transform.SetParent(parent, false);
            var inventory = ItemsScene.Inventory(content.transform);
            var bindings = ViewBuilder.Build<AuctionNewLotContentBindings>("bindings", content.transform, ("inventory", inventory),
                ("inventoryItemContextButtonClickNotifier", inventory.gameObject), ("taxCoinsMoneyDisplay", Money("taxCoins")),
                ("taxCrystalsMoneyDisplay", Money("taxCrystals")), ("activeIfPremiumMode", new List<GameObject>()), ("activeIfCoinMode", new List<GameObject>()));
            Own(bindings, "taxCoinsMoneyDisplay", "taxCrystalsMoneyDisplay");
            return Add<AuctionNewLotContent>(content, ("bindings", bindings));
        }

        /// <summary>A new buy order: the search of the items it may ask for and, beside it, the order's form.</summary>
        private static AuctionUnifiedContentController NewEntry(Transform parent)
        {
            var search = Content(AuctionUnifiedContentTypes.NewBirjaEntry, parent);
            search.name = "NewEntry";
            var form = ViewBuilder.Build<BirjaNewEntryContent>("form", search.transform, ("totalPriceMoneyView", Money("totalPrice")),
                ("highlightMoneyView", Money("highlight")), ("taxCoinsMoneyDisplay", Money("taxCoins")));
            Own(form, "totalPriceMoneyView", "highlightMoneyView", "taxCoinsMoneyDisplay");
            SceneBuilder.Get<TextMeshProUGUI>(form, "entriesLimitField").text = "%current% / %maximum%";
            return search;
        }

        /// <summary>A money bar, built asleep, for a field of a view that takes its parts as they are given.</summary>
        private static GeneralMoneyView Money(string name) => ViewBuilder.Prefab<GeneralMoneyView>(name);

        /// <summary>The item view (the pooled item's component) for a view's item field.</summary>
        private static Item ItemView() => Part(ViewBuilder.Prefab<Item>("item"));

        /// <summary>Gives a UI object its rect transform, as the prefabs' objects have.</summary>
        private static T Part<T>(T part) where T : Component
        {
            if (!part.GetComponent<RectTransform>()) part.gameObject.AddComponent<RectTransform>();
            return part;
        }

        /// <summary>Puts the parts the view's fields name (built asleep beside it) under the view, as the prefab holds them.</summary>
        private static T Own<T>(T view, params string[] fields) where T : Component
        {
            foreach (var field in fields) SceneBuilder.Get<Component>(view, field).transform.SetParent(view.transform, false);
            return view;
        }

        /// <summary>A component added to an object the builder made, its fields set as a prefab sets them.</summary>
        private static T Add<T>(Component on, params (string field, object value)[] fields) where T : Component => Add<T>(on.gameObject, fields);

        private static T Add<T>(GameObject on, params (string field, object value)[] fields) where T : Component
        {
            var component = on.AddComponent<T>();
            foreach (var (field, value) in fields) SceneBuilder.Set(component, field, value);
            return component;
        }

        private static Toggle Tagged(Toggle toggle, ItemTags tag)
        {
            SceneBuilder.Set(toggle.gameObject.AddComponent<ItemTagImplementation>(), "itemTag", tag);
            return toggle;
        }

        /// <summary>A window: its config (the server has the last word on closing it) and close button, among the UI manager's prefabs.</summary>
        internal static AbstractUiConfig Closable(Component window, Uis ui, UiLayers layer, bool persistent = false)
        {
            ClansScene.Window(window, ui, layer, persistent: persistent);
            var config = window.GetComponent<ViewUiConfig>();
            SceneBuilder.Set(config, "customCloseLogic", window.GetComponentInChildren<Prividex.Code.Common.Interfaces.UI.ICloseCallUiResponder>(true) != null);
            var close = new GameObject("closeButton");
            close.transform.SetParent(window.transform, false);
            ViewBuilder.CloseButton(close.transform);
            return config;
        }
    }
}

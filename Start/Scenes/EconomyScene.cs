using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.PvrSequence;
using Prividex.Code.Modules.UI.Graveyard;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.Purchasing;
using Prividex.Code.Modules.UI.SimpleHint;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZenbeRix.IslandBuilder.Scripts.InfoTab;
using ZenbeRix.IslandBuilder.Scripts.RatingTab;
using ZenbeRix.IslandBuilder.Scripts.ResourcesTab;
using ZenbeRix.Junkman.Scripts;
using ZenbeRix.LuckyWheel.Scripts;
using ZenbeRix.PaymentBonuses.Scripts;
using ZenbeRix.Scripts.BonusSets;
using Item = Prividex.Code.Modules.UI.ItemWorks.Item.Item;

namespace Start.Scenes
{
    /// <summary>
    /// The third part of the economy screens: the graveyard (132), opened on its game state by its main controller; the
    /// junkman (113) and the lucky wheel (167), opened on theirs by their starters; and the windows in the UI manager's
    /// list: the payment bonuses (066, Uis.Payments, which the purchase UI mediator opens), the bonus sets (021, the
    /// "BonusSets" chat command's) and the island builder's tabs (142, Uis.IslandBuilder). The windows are in their
    /// plainest form: a child per bound field, blank sprites named after what they stand for.
    /// </summary>
    internal static class EconomyScene
    {
        public static void Build()
        {
            SceneBuilder.Add<GraveyardMainController>("GraveyardMainController", ("prefab", Graveyard()));
            SceneBuilder.Add<JunkmanStarter>("JunkmanStarter");
            SceneBuilder.Add<LuckyWheelStarter>("LuckyWheelStarter");
            Junkman();
            LuckyWheel();
            Payments();
            BonusSets();
            IslandBuilder();
        }

        private static Sprite Blank(string name) => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);

        private static T Get<T>(Component view, string field) => SceneBuilder.Get<T>(view, field);

        private static TextMeshProUGUI Text(Component view, string field) => Get<TextMeshProUGUI>(view, field);

        /// <summary>The transform of a bound part, a component or an object.</summary>
        private static Transform Part(Component view, string field) => Get<object>(view, field) is GameObject go ? go.transform : Get<Component>(view, field).transform;

        /// <summary>
        /// Puts the parts the code clones (and shows as they are) under an inactive holder of the view, as prototypes
        /// kept beside a prefab's live parts.
        /// </summary>
        private static void Prototypes(Component view, params string[] fields)
        {
            var holder = ShopScene.Child(view.transform, "prototypes");
            holder.SetActive(false);
            foreach (var field in fields)
                Part(view, field).SetParent(holder.transform, false);
        }

        /// <summary>A button that shows its state through an image (the code reads and sets button.image).</summary>
        private static Button Imaged(Button button)
        {
            button.image = button.GetComponent<Image>() ?? button.gameObject.AddComponent<Image>();
            return button;
        }

        /// <summary>A tab whose text shows on a label, the objects it shows while active, in its group.</summary>
        private static Tab Tab(string name, Transform parent, TabGroup group, bool active, params GameObject[] shows)
        {
            var tab = ViewBuilder.Build<Tab>(name, parent, ("tabGroup", group), ("isActive", active), ("linkActivityWithThese", shows.ToList()));
            Get<UnityEngine.Events.UnityEvent<string>>(tab, "onSetText").AddListener(ShopScene.Text(tab.transform, "label", "").SetText);
            return tab;
        }

        /// <summary>
        /// The graveyard: the time left (twice), the buyout with its fee, the choice to play with death; the play's three
        /// wheels of seven symbols, its spin and close buttons; the hourglass; the result window of a spin.
        /// </summary>
        private static GraveyardInstance Graveyard()
        {
            var outcomes = new[] { "Resurrection", "RarePrize", "MuchLoweredBuyoutPrice", "LoweredResurrectionTime",
                "MuchLoweredResurrectionTime", "LoweredBuyoutPrice", "Lose" };
            var result = ViewBuilder.Prefab<PlayWithDeathResultWindowCompound>("PlayWithDeathResult", ("ui", Uis.PlayWithDeathResultsWindow),
                ("layer", UiLayers.Overlay), ("combinationHeadSprites", outcomes.Select(o => Blank("head_" + o)).ToArray()),
                ("combinationResultSprites", outcomes.Select(o => Blank("result_" + o)).ToArray()),
                ("combinationMessages", outcomes.Select(o => "graveyard." + o).ToArray()));
            Get<Image>(result, "resultImage").transform.SetParent(Get<GameObject>(result, "resultImageRoot").transform, false);
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(result.transform, "closeButton"));

            var symbol = ViewBuilder.Prefab<PlayWithDeathItemBindings>("PlayWithDeathItem");
            ViewBuilder.Ui(symbol.gameObject);
            var graveyard = ViewBuilder.Prefab<GraveyardInstance>("Graveyard", ("ui", Uis.Graveyard), ("layer", UiLayers.Regular), ("persistent", true),
                ("prefab", result), ("itemSprites", outcomes.Select(o => Blank("symbol_" + o)).ToList()), ("itemPrefab", symbol.gameObject),
                ("wheelsLayout", ViewBuilder.Prefab<MyHorizontalLayoutGroup>("wheelsLayout")), ("wheelSpinDuration", 1u), ("spinCycles", 1u),
                ("minimumSecondsToPlayWithDeath", 60u), ("pouringSandFps", 15));
            var view = graveyard.transform;
            var wheels = Get<MyHorizontalLayoutGroup>(graveyard, "wheelsLayout");
            ViewBuilder.Ui(wheels.gameObject);
            var play = Get<CanvasGroup>(graveyard, "playContentRoot").transform;
            wheels.transform.SetParent(play, false);
            foreach (var wheel in new[] { "wheel1", "wheel2", "wheel3" }) Get<GameObject>(graveyard, wheel).transform.SetParent(wheels.transform, false);
            foreach (var part in new[] { "spinButton", "closePlayButton", "bewareMessage" }) Part(graveyard, part).SetParent(play, false);
            var regular = Get<CanvasGroup>(graveyard, "regularContentRoot").transform;
            ShopScene.Replace(graveyard, "feeMoneyBar", ShopScene.Money("feeMoneyBar", regular).gameObject);
            foreach (var part in new[] { "timeField1", "payButton", "playChoiceRoot" }) Part(graveyard, part).SetParent(regular, false);
            Get<Button>(graveyard, "playWithDeathButton").transform.SetParent(Get<GameObject>(graveyard, "playChoiceRoot").transform, false);
            Get<TextMeshProUGUI>(graveyard, "timeField2").transform.SetParent(play, false);
            foreach (var time in new[] { "timeField1", "timeField2" }) Text(graveyard, time).text = "%1:%2";
            foreach (var part in new[] { "regularContentRoot", "playContentRoot" }) Part(graveyard, part).SetParent(Part(graveyard, "root"), false);
            var sand = Get<GameObject>(graveyard, "pouringSandSequenceGameObject");
            var sequence = sand.AddComponent<PvrImageSequence>();
            SceneBuilder.Set(sequence, "image", Get<RawImage>(graveyard, "pouringSandRawImage"));
            SceneBuilder.Set(sequence, "containerTransform", ViewBuilder.Ui(sand));
            return graveyard;
        }

        /// <summary>
        /// The junkman: his title, words and race icon, the player's inventory (its items' context buttons offer them),
        /// the tray (rows of four, in a grid from eight items on), the price and the sell button; closing leaves him.
        /// </summary>
        private static void Junkman()
        {
            var window = ViewBuilder.Prefab<JunkmanController>("Junkman");
            var bindings = Get<JunkmanBindings>(window, "_bindings");
            ItemsScene.Replace(bindings, "_moneyView", ShopScene.Money("_moneyView", bindings.transform));
            ShopScene.Under(bindings.GridItemsGroup.gameObject, bindings.GridItemsContent, bindings.GridItemsScrollbar);
            var row = bindings.RowItemsPrototype;
            row.gameObject.SetActive(false);
            var inventory = ItemsScene.Inventory(bindings.transform);
            SceneBuilder.Set(inventory, "requestItemsFor", InventoryRequestVariants.Junkman);
            SceneBuilder.Set(inventory, "tagsToAdd", new List<ItemTags> { ItemTags.ContextButton });
            ItemsScene.Replace(bindings, "_inventory", inventory);
            ClansScene.Window(window, Uis.Junkman, UiLayers.Regular, persistent: true);
            SceneBuilder.Set(window.GetComponent<ViewUiConfig>(), "customCloseLogic", true);
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(window.transform, "closeButton"));
        }

        /// <summary>
        /// The lucky wheel: its title and words, its picture, the wheel's sectors (cloned from a sector, each with its item
        /// or money prize), the win borders, two buttons to roll with (title, price, item price), the money bar;
        /// closing leaves it.
        /// </summary>
        private static void LuckyWheel()
        {
            var sector = ViewBuilder.Prefab<LuckyWheelSectorController>("Sector");
            var sectorBindings = Get<LuckyWheelSectorBindings>(sector, "_bindings");
            SceneBuilder.Set(sectorBindings, "_sectorSprites", new List<Sprite> { Blank("sector_light"), Blank("sector_dark") });
            SceneBuilder.Set(sectorBindings, "_customPrizeSprites", new List<Sprite> { Blank("prize_coins"), Blank("prize_crystals"), Blank("prize_teeth") });
            SceneBuilder.Set(sectorBindings, "_customPrizeGroupHint", sectorBindings.CustomPrizeGroup.AddComponent<SimpleHintInvoker>());
            var prize = sectorBindings.CustomPrizeGroup.transform;
            ShopScene.Under(sectorBindings.CustomPrizeGroup, sectorBindings.CustomPrizeImage, sectorBindings.CustomPrizeCountLabel);
            ShopScene.Under(sectorBindings.PrizeGroupTransform.gameObject, prize, sectorBindings.ItemParentTransform);
            sectorBindings.CustomPrizeGroup.SetActive(false);

            var window = ViewBuilder.Prefab<LuckyWheelController>("LuckyWheel");
            var bindings = Get<LuckyWheelBindings>(window, "_bindings");
            ItemsScene.Replace(bindings, "_sectorItem", sector);
            ItemsScene.Replace(bindings, "_moneyBar", ShopScene.Money("_moneyBar", bindings.transform));
            ItemsScene.Replace(bindings, "_moneyBarContent", bindings.MoneyBar.transform);
            ItemsScene.Replace(bindings, "_artMoneyItem", ViewBuilder.Prefab<ArtMoneyItem>("ArtMoneyItem"));
            foreach (var name in new[] { "goldButton", "crystalButton" })
            {
                var button = ViewBuilder.Build<LuckyWheelButtonController>(name, bindings.CommonContainer);
                var parts = Get<LuckyWheelButtonBindings>(button, "_bindings");
                ItemsScene.Replace(parts, "_moneyView", ShopScene.Money("_moneyView", parts.transform));
                ItemsScene.WithItem(parts, "_item");
                ShopScene.Under(parts.ItemContainer, parts.Item, parts.ItemAmountLabel);
                parts.ItemContainer.SetActive(false);
                parts.MoneyView.gameObject.SetActive(false);
                bindings.Buttons.Add(button);
            }
            ShopScene.Under(bindings.CommonContainer.gameObject, bindings.SectorGroup, bindings.WinBorderUp, bindings.WinBorderDown);
            ClansScene.Window(window, Uis.LuckyWheel, UiLayers.Regular, persistent: true);
            SceneBuilder.Set(window.GetComponent<ViewUiConfig>(), "customCloseLogic", true);
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(window.transform, "closeButton"));
        }

        /// <summary>
        /// The payment bonuses: four tabs (common, bonuses, promotions, history), each showing its content. The common tab:
        /// the bonus amounts, the chosen bonus's items, the offers, the time left, the pay button (the web shop, at the
        /// stand-in) or the store's products; the bonuses' scale and the preview for an amount; the promotions; the
        /// payments made.
        /// </summary>
        private static void Payments()
        {
            var window = ViewBuilder.Prefab<PayBonusesMainController>("Payments");
            var main = window.transform;
            var tabs = Get<PayBonusesMainBindings>(window, "_bindings");
            var group = tabs.gameObject.AddComponent<TabGroup>();

            var common = Get<PayBonusesCommonController>(window, "_commonTabController");
            SceneBuilder.Set(common, "_shopUrl", Boot.ServerUrl + "shop/");
            var commonBindings = Get<PayBonusesCommonBindings>(common, "_bindings");
            var summ = commonBindings.SummButtonPrototype;
            SceneBuilder.Set(summ, "_activeSprites", Blank("summ_active"));
            SceneBuilder.Set(summ, "_inactiveSprites", Blank("summ_inactive"));
            Imaged(Get<Button>(summ, "_button"));
            Prototypes(commonBindings, "_summButtonPrototype", "_offerRowPrototype", "_mobileOfferPrototype");

            var bonuses = Get<PayBonusesTabController>(window, "_bonusesTabController");
            var bonusesBindings = Get<PayBonusesTabBindings>(bonuses, "_bindings");
            SceneBuilder.Set(bonusesBindings, "_sliderHint", bonusesBindings.Slider.gameObject.AddComponent<SimpleHintInvoker>());
            ViewBuilder.Ui(bonusesBindings.ItemsRowContent.gameObject);
            Prototypes(bonusesBindings, "_checkmarkItemPrototype", "_checkmarkSpacerPrototype", "_itemsRowPrototype");
            ShopScene.Under(bonusesBindings.ShowBonusesRealMoneyGroup, bonusesBindings.ShowBonusesRealMoneyLabel);
            ShopScene.Under(bonusesBindings.ShowBonusesCoinsGroup, bonusesBindings.ShowBonusesCoinsLabel);

            var promos = Get<PayBonusesPromoTabController>(window, "_promoTabController");
            var promoBindings = Get<PayBonusesPromoTabBindings>(promos, "_bindings");
            var promo = ViewBuilder.Prefab<PayBonusesPromoItemController>("Promo");
            var promoParts = Get<PayBonusesPromoItemBindings>(promo, "_bindings");
            ShopScene.Under(promoParts.TimeGroup, promoParts.TimeLabel);
            ShopScene.Under(promoParts.MoneyGroup.gameObject, promoParts.MoneyAmountLabel);
            ShopScene.Under(promoParts.GuaranteedItemsGroup.gameObject, promoParts.GuaranteedItemsLabel);
            ShopScene.Under(promoParts.OneOfItemsGroup.gameObject, promoParts.OneOfItemsLabel);
            ShopScene.Under(promoParts.ChanceItemsGroup.gameObject, promoParts.ChanceItemsLabel);
            ItemsScene.Replace(promoBindings, "_promoItem", promo);
            Prototypes(promoBindings, "_promoSeparatorItem");

            var history = Get<PayBonusesHistoryTabController>(window, "_historyTabController");
            var historyBindings = Get<PayBonusesHistoryTabBindings>(history, "_bindings");
            Prototypes(historyBindings, "_itemPrototype");

            var contents = new Component[] { common, bonuses, promos, history };
            var mainView = Get<Transform>(window, "_mainView");
            ShopScene.Under(mainView.gameObject, contents);
            foreach (var (field, content, index) in new[] { "_commonTab", "_bonusesTab", "_promosTab", "_historyTab" }.Select((f, i) => (f, contents[i], i)))
            {
                Object.DestroyImmediate(Get<Tab>(tabs, field).gameObject);
                SceneBuilder.Set(tabs, field, Tab(field.Substring(1), tabs.transform, group, index == 0, content.gameObject));
                content.gameObject.SetActive(index == 0);
            }
            ClansScene.Window(window, Uis.Payments, UiLayers.Regular);
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(main, "closeButton"));
        }

        /// <summary>
        /// The bonus sets: a tab per kind of set, the list of sets (each opens into its levels, each level into its
        /// sub-sets), the filters, the chosen sub-set's items by slot with their hint, and its stats.
        /// </summary>
        private static void BonusSets()
        {
            var window = ViewBuilder.Prefab<BonusSetsController>("BonusSets");
            var view = Get<BonusSetsView>(window, "_view");
            var bindings = Get<BonusSetsBindings>(view, "_bindings");

            var tabs = bindings.TabGroup;
            ViewBuilder.Ui(tabs.gameObject);
            SceneBuilder.Set(bindings, "_tabGroupRectTransform", tabs.GetComponent<RectTransform>());
            ItemsScene.Replace(bindings, "_tabPrototype", Tab("tab", tabs.transform, tabs, false)).TabPrototype.gameObject.SetActive(false);

            var subSet = ViewBuilder.Prefab<BonusSubSetCompound>("SubSet");
            Imaged(Get<Button>(subSet, "_chooseButton"));
            var level = ViewBuilder.Prefab<BonusSubLevelCompound>("Level", ("_subItemPrototype", subSet), ("_openImg", Blank("open")), ("_closeImg", Blank("closed")));
            Imaged(Get<Button>(level, "_listOpenerButton"));
            var set = ViewBuilder.Prefab<BonusSetCompound>("Set", ("_subItemPrototype", level), ("_openImg", Blank("open")), ("_closeImg", Blank("closed")));
            Imaged(Get<Button>(set, "_listOpenerButton"));
            var list = bindings.ListGroup;
            ItemsScene.Replace(list, "_setItem", set);
            foreach (var arrow in new[] { "_arrowUp", "_arrowDown" }) Imaged(Get<Button>(list, arrow));
            foreach (var rect in new[] { "_content", "_viewport" }) ViewBuilder.Ui(Get<RectTransform>(list, rect).gameObject);

            var items = bindings.ItemsGroup;
            foreach (var arrow in new[] { "_toLeftButton", "_toRightButton", "_toUpButton", "_toDownButton" }) Imaged(Get<Button>(items, arrow));
            var slots = Get<RectTransform>(items, "_slotsContent");
            Get<List<Image>>(items, "_slotsIcons").AddRange(Enumerable.Range(0, 8).Select(i => ViewBuilder.Child<Image>(slots, "slot" + i)));
            var row = ViewBuilder.Prefab<BonusSetsItemsRow>("ItemsRow");
            ItemsScene.Replace(items, "_itemRowPrototype", row);
            ItemsScene.Replace(items, "_falseItemPrototype", ViewBuilder.Prefab<RectTransform>("FalseItem"));
            ShopScene.Under(bindings.DescriptionGroup, items, bindings.StatsGroup);

            var stat = ViewBuilder.Prefab<BonusSetsStatItemCompound>("Stat");
            ItemsScene.Replace(bindings.StatsGroup, "_prototype", stat);
            ItemsScene.Replace(bindings, "_itemHint", ItemsScene.ItemInfoInner(bindings.ItemHintContainer.transform));
            SceneBuilder.Set(bindings, "_itemHintContainerCanvasGroup", bindings.ItemHintContainer.AddComponent<CanvasGroup>());
            ClansScene.Window(window, Uis.BonusSets, UiLayers.Regular);
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(window.transform, "closeButton"));
        }

        /// <summary>
        /// The island builder's tabs, each showing its content: the buildings (a tab per building, its levels), the
        /// contributors' rating (sortable by month or all time, the clan filter, the total and the player's row) and the
        /// resources to give (each with the item, a stepper and the give button).
        /// </summary>
        private static void IslandBuilder()
        {
            var root = ViewBuilder.Prefab<RectTransform>("IslandBuilder");
            var window = ViewBuilder.Child<RectTransform>(root, "tabs");
            var group = window.gameObject.AddComponent<TabGroup>();

            var info = ViewBuilder.Build<IslandBuilderInfoTab>("info", root);
            var infoBindings = Get<IslandBuilderInfoTabBindings>(info, "_bindings");
            ViewBuilder.Ui(infoBindings.gameObject);
            SceneBuilder.Set(infoBindings, "_selfRectTransform", infoBindings.GetComponent<RectTransform>());
            ViewBuilder.Ui(infoBindings.TabGroupRectTransform.gameObject).gameObject.AddComponent<TabGroup>();
            var buildingTab = ItemsScene.Replace(infoBindings, "_tabItem", Tab("building", infoBindings.TabGroupRectTransform, infoBindings.TabGroupRectTransform.GetComponent<TabGroup>(), false)).TabItem;
            buildingTab.gameObject.SetActive(false);
            var page = infoBindings.TabContentItem;
            SceneBuilder.Set(page, "m_Content", ViewBuilder.Child<RectTransform>(page.transform, "content"));
            page.gameObject.SetActive(false);
            Prototypes(infoBindings, "_levelItem");

            var rating = ViewBuilder.Build<IslandBuilderRatingTab>("rating", root);
            var ratingBindings = Get<IslandBuilderRatingTabBindings>(rating, "_bindings");
            ViewBuilder.Ui(ratingBindings.gameObject);
            SceneBuilder.Set(ratingBindings, "_selfRectTransform", ratingBindings.GetComponent<RectTransform>());
            SceneBuilder.Set(ratingBindings, "_userMaxVisibleCount", 10);
            foreach (var user in new[] { "_userItem", "_totalRatingItem", "_selfRatingItem" })
            {
                var item = Get<IslandBuilderUserItem>(ratingBindings, user);
                var userBindings = Get<IslandBuilderUserItemBindings>(item, "_bindings");
                ViewBuilder.Ui(userBindings.gameObject);
                SceneBuilder.Set(userBindings, "_selfRectTransform", userBindings.GetComponent<RectTransform>());
                SceneBuilder.Set(userBindings, "_infoButtonHint", userBindings.InfoButton.gameObject.AddComponent<SimpleHintInvoker>());
            }
            Prototypes(ratingBindings, "_userItem");

            var resources = ViewBuilder.Build<IslandBuilderResourcesTab>("resources", root);
            var resourcesBindings = Get<IslandBuilderResourcesTabBindings>(resources, "_bindings");
            ViewBuilder.Ui(resourcesBindings.gameObject);
            SceneBuilder.Set(resourcesBindings, "_selfRectTransform", resourcesBindings.GetComponent<RectTransform>());
            Prototypes(resourcesBindings, "_resourcesItem");

            var contents = new Component[] { info, rating, resources };
            foreach (var (content, index) in contents.Select((c, i) => (c, i)))
            {
                Tab(content.name, window, group, index == 0, content.gameObject);
                content.gameObject.SetActive(index == 0);
            }
            ClansScene.Window(root, Uis.IslandBuilder, UiLayers.Regular);
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(root, "closeButton"));
        }
    }
}

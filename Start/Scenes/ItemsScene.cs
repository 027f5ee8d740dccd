/*
 * Builds the item side of the game in code: it adds the item, inventory, item-action and paperdoll
 * services as scene objects, then builds the windows those services open as prefabs and appends
 * them to ServicesScene.UiPrefabs. Build drives the whole sequence, and the private helpers each
 * return the view they configured so calls can nest, as in
 * Rooted(WithItem(WithDropdown(Window(...)))). Most helpers share one pattern: create an object,
 * set its non-public fields through SceneBuilder.Set, and swap placeholder children for real views
 * with Replace, which matches a child's name to a field's name. Several objects stay inactive
 * while their fields are set, so Unity defers their Awake until the values are in place.
 */
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.UI.Dropdown;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.Inventory;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Modules.UI.ItemAndTextDropdownItemFactory;
using Prividex.Code.Modules.UI.ItemCustomActionForms;
using Prividex.Code.Modules.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.ItemWorks.ItemCustomActions;
using Prividex.Code.Modules.UI.ItemWorks.ItemTrashingSystem;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.Paperdoll;
using Prividex.Code.Modules.UI.SimpleHint;
using System.Reflection;
using Prividex.Code.Common.MyInput;
using Prividex.Code.Modules.CopyToClipboardWorkaround;
using Prividex.Code.Modules.UI.ExternalImageDisplay;
using Prividex.Code.Modules.UI.ItemWorks.AmmunitionGroupInfo;
using Prividex.Code.Modules.UI.ItemWorks.AmmunitionGroupInfo.Abstractions;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo;
using Prividex.Code.Modules.UI.UiContext;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using TMPro;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using HTMLBuilder = ZenbeRix.Common.Scripts.HTMLGameObjectBuilder.HTMLBuilder;
using ItemsContainerSorting = Prividex.Code.Modules.UI.ItemsContainerSorting.ItemsContainerSorting;

namespace Start.Scenes
{
    /// <summary>
    /// The items' scene: the item services (models, the pooled item and its factory, paths, items by articule), the
    /// inventory's services, the item actions (the popup, the fourteen forms, trashing), the paperdoll's providers,
    /// and their windows among the UI manager's prefabs: inventory with paperdoll, paperdoll, the actions popup and
    /// its forms, the trashing window.
    /// </summary>
    internal static class ItemsScene
    {
        /// <summary>
        /// A property, not a field: each read builds a new two-pair array (the registry asset and
        /// the flag to register there), so callers that spread it into params or filter it with
        /// Take(1) never share or alter one array.
        /// </summary>
        private static (string, object)[] Converged => new (string, object)[]
            { ("convergenceScriptableObject", Boot.Registry), ("registerInConvergence", true) };

        /// <summary>
        /// Order matters: services are added before the windows, the item prefab is made inside the
        /// ItemsFactory call, and the ammunition hookup near the end needs a UiContextLauncher that
        /// already exists in the scene.
        /// </summary>
        public static void Build()
        {
            var registry = Boot.Registry;

            SceneBuilder.Add<ItemModelsFactory>("ItemModelsFactory");
            SceneBuilder.Add<ItemPathsProvider>("ItemPathsProvider");
            SceneBuilder.Add<ItemMainActionsPathsProvider>("ItemMainActionsPathsProvider");
            SceneBuilder.Add<ItemsInfoProvider>("ItemsInfoProvider");
            // ItemPrefab runs inside this call, so the pooled item prefab exists before the
            // factory is configured; the factory gets the prefab's GameObject, not its Item
            // component.
            SceneBuilder.Add<ItemsFactory>("ItemsFactory", ("itemPrefab", ItemPrefab().gameObject));

            // These two inventory services register through Converged; the new-items marker below
            // gets no fields at all.
            SceneBuilder.Add<InventoryPathsProvider>("InventoryPathsProvider", Converged);
            SceneBuilder.Add<InventoryDataTransceiver>("InventoryDataTransceiver", Converged);
            SceneBuilder.Add<InventoryNewItemsMarker>("InventoryNewItemsMarker");

            SceneBuilder.Add<ItemCustomActionsCompound>("ItemCustomActions", Converged);
            SceneBuilder.Add<ItemCustomActionMultiInvokerCompound>("ItemCustomActionMultiInvoker", Converged);
            SceneBuilder.Add<ItemTrashingSystemCompound>("ItemTrashingSystem", Converged);
            // The chat's context menu opens the seal and gift forms for the player it names.
            var chatActions = Boot.ChatValues.MenuActions;
            // Each of the fourteen form types gets its own object from Converge; the chat menu
            // actions are passed to every call, but Converge sets them only on the seal and gift
            // forms.
            foreach (var form in new[] { typeof(ApplyRuneToItemCompound), typeof(PickRuneOutCompound), typeof(DestroyItemRuneCompound),
                         typeof(EncrustItemCompound), typeof(PickGemOutCompound), typeof(EnchantItemCompound), typeof(DisenchantItemCompound),
                         typeof(ImproveItemCompound), typeof(UseKrineCompound), typeof(UnpackItemCompound), typeof(ApplySealCompound),
                         typeof(GiftAnItemCompound), typeof(TransforCompound), typeof(MurderCompound) })
                Converge(form, ("chatContextMenuActions", chatActions));

            // Both proxies are kept so the two paperdolls built below, the standalone one and the
            // one inside the inventory window, read the same player model and item providers
            // through these GameObjects.
            var playerModel = SceneBuilder.Add<PaperdollCurrentPlayerModelProviderProxy>("PaperdollCurrentPlayerModelProvider");
            var paperdollItems = SceneBuilder.Add<PaperdollCurrentPlayerItemModelsProviderProxy>("PaperdollCurrentPlayerItemModelsProvider");
            SceneBuilder.Add<PaperdollPathsProvider>("PaperdollPathsProvider");
            SceneBuilder.Add<PaperdollRefreshKostyl>("PaperdollRefresh");

            // The standalone paperdoll window uses a bare ViewUiConfig as its root component,
            // since Window needs some component type to build.
            var paperdollWindow = Window<ViewUiConfig>("Paperdoll", Uis.Paperdoll);
            Paperdoll(paperdollWindow.transform, playerModel.gameObject, paperdollItems.gameObject);
            // The inventory is built before its paperdoll, so in this window the inventory holder
            // is the earlier child.
            var inventoryWindow = Window<ViewUiConfig>("InventoryAndPaperdoll", Uis.InventoryAndPaperdoll);
            Inventory(inventoryWindow.transform);
            Paperdoll(inventoryWindow.transform, playerModel.gameObject, paperdollItems.gameObject);
            // These windows are registered as prefabs in ServicesScene.UiPrefabs rather than
            // placed in the scene.
            ServicesScene.UiPrefabs.AddRange(new[] { inventoryWindow.gameObject, paperdollWindow.gameObject,
                ActionsPopup().gameObject, MultiInvoker().gameObject, TrashingWindow().gameObject });
            // Forms is a lazy iterator, so its fourteen windows are built here, when AddRange
            // enumerates it once; enumerating it a second time would build them all again.
            ServicesScene.UiPrefabs.AddRange(Forms().Select(form => form.gameObject));

            // Item info: the window (and its back stack through the UI contexts' launcher), the hint that follows the
            // pointer, the ammunition group's window and the external image.
            SceneBuilder.Add<ItemInfoUILauncher>("ItemInfoUILauncher");
            // The info window goes into the UI prefabs, while the hover hint is a scene object
            // that ItemInfoHint builds at once.
            SceneBuilder.Add<ItemInfoUICloseCallResponder>("ItemInfoUICloseCallResponder");
            ServicesScene.UiPrefabs.Add(ItemInfoWindow().gameObject);
            ItemInfoHint();
            // The ammunition launcher is a created asset holding its window prefab; the next lines
            // subscribe its Launch to the UI contexts launcher.
            var ammunition = SceneBuilder.Asset<AmmunitionGroupInfoLauncher>(("prefab", AmmunitionGroupInfoWindow()));
            // FindObjectOfType with true also finds an inactive launcher; its event is a private
            // field read through reflection and cast to its exact UnityEvent type, so renaming or
            // retyping that field fails here at run time.
            var contexts = Object.FindObjectOfType<UiContextLauncher>(true);
            ((UnityEvent<AmmunitionGroupInfoContext, List<IAbstractUiContext>>)typeof(UiContextLauncher)
                .GetField("onLaunchAmmunitionGroupInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(contexts)).AddListener(ammunition.Launch);
            // The external image viewer sits on the overlay layer and is handed to its own
            // launcher as a prefab instead of going into UiPrefabs.
            var image = ViewBuilder.Prefab<ExternalImageDisplay>("ExternalImageDisplay", ("ui", Uis.ExternalImageDisplay), ("layer", UiLayers.Overlay));
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(image.transform, "close"));
            SceneBuilder.Add<ExternalImageDisplayLauncher>("ExternalImageDisplay", ("prefab", image));
        }

        /// <summary>
        /// The pooled item: its model's texts, image and marks, its buttons; the hint shows while the pointer is over it
        /// and a click on it opens its info.
        /// </summary>
        private static Item ItemPrefab()
        {
            var item = ViewBuilder.Prefab<Item>("Item");
            // Its close child becomes its close button before the launcher is given the prefab.
            ViewBuilder.Ui(item.gameObject).pivot = new Vector2(0, 1); // the containers lay their items out by the top left corner
            // The hint invoker gets this dispatcher as its pointer source, and both invokers take
            // the item's own GameObject as the provider of the model they show.
            var pointer = item.gameObject.AddComponent<PointerEventsDispatcher>();
            var hint = item.gameObject.AddComponent<ItemInfoHintInvoker>();
            SceneBuilder.Set(hint, "pointerEventsDispatcher", pointer);
            SceneBuilder.Set(hint, "itemModelProviderGameObject", item.gameObject);
            var info = item.gameObject.AddComponent<ItemInfoUIInvoker>();
            SceneBuilder.Set(info, "itemModelProviderGameObject", item.gameObject);
            // Expects a child named button carrying a Button; a click shows the same model's info
            // window.
            item.transform.Find("button").GetComponent<Button>().onClick.AddListener(info.ShowInfo);
            return item;
        }

        /// <summary>The item info window: its inner view in a scroll area, kept on screen, scrolled to the top when done.</summary>
        private static ItemInfoUIBindings ItemInfoWindow()
        {
            var window = Window<ItemInfoUIBindings>("ItemInfo", Uis.ItemInfo);
            // The placeholder child named inner is removed and the field points at an inner view
            // built under the window itself.
            Replace(window, "inner", ItemInfoInner(window.transform));
            // positionCorrectionSlave gets a UI transform before the positioning component is
            // attached with the bindings.
            ViewBuilder.Ui(window.transform.Find("positionCorrectionSlave").gameObject);
            SceneBuilder.Set(window.gameObject.AddComponent<ItemInfoUIPositioning>(), "bindings", window);
            return window;
        }

        /// <summary>The hint: its own inner view under a root shown while it is on, faded through its canvas group.</summary>
        private static void ItemInfoHint()
        {
            // The holder stays inactive until all four fields are set, so ItemInfoHint does not
            // wake with them empty; it gets its own ItemInfoInner under itemInfoRoot, separate
            // from the window's.
            var holder = new GameObject("ItemInfoHint");
            holder.SetActive(false);
            var root = ViewBuilder.Child<RectTransform>(holder.transform, "itemInfoRoot");
            SceneBuilder.Set(holder.AddComponent<ItemInfoHint>(), "itemInfo", ItemInfoInner(root));
            // GetComponent fetches the component AddComponent created in the line above, as it is
            // the only ItemInfoHint on the holder.
            var hint = holder.GetComponent<ItemInfoHint>();
            SceneBuilder.Set(hint, "itemInfoRoot", root.gameObject);
            SceneBuilder.Set(hint, "itemInfoRectTransform", root);
            // The CanvasGroup goes on the root rather than the holder, so its alpha covers only
            // the root's subtree.
            SceneBuilder.Set(hint, "canvasGroup", root.gameObject.AddComponent<CanvasGroup>());
            holder.SetActive(true);
        }

        /// <summary>
        /// An item's info: its rows (title, rarity colour, level, durability, price, type, cooldown, slot, set and bonuses,
        /// expiry, sockets, rune, stats, description, recipes), texts authored as the localization's keys.
        /// </summary>
        internal static ItemInfoInner ItemInfoInner(Transform parent)
        {
            // Each call builds a fresh set of prefabs, so the window and the hint never share
            // them.
            var clickable = ViewBuilder.Prefab<Prividex.Code.Modules.UI.ItemWorks.ItemInfo.ClickableItemName>("ClickableItemName");
            // The race indicators start as an empty array and the stat bar's grade images as an
            // empty list.
            var bindings = ViewBuilder.Build<ItemInfoInnerBindings>("bindings", parent,
                ("clickableItemPrefab", clickable), ("raceIndicators", new GameObject[0]),
                ("statBarPrefab", ViewBuilder.Prefab<ItemInfoStatView>("StatBar", ("imageObjectsByGrade", new List<GameObject>())).gameObject),
                ("socketPrefab", ViewBuilder.Prefab<ItemInfoSocketView>("Socket").gameObject),
                ("forbiddenReasonPrefab", ViewBuilder.Prefab<ItemInfoForbiddenReasonView>("ForbiddenReason")),
                ("ingredientPrefab", ViewBuilder.Prefab<ItemInfoIngredientView>("Ingredient")));
            var rows = bindings.transform;
            // Row looks up a named child of the bindings; a missing name makes Find return null
            // and the .gameObject access throw, so every name must match a built child.
            GameObject Row(string name) => rows.Find(name).gameObject;
            SceneBuilder.Set(bindings, "itemContents", new List<GameObject> { Row("statsRoot"), Row("socketsGroup"), Row("bodyTextGroupRoot") });
            // giftMoneyViewRoot and giftExpiryTextGroup appear both here and in the
            // alternating-background list below; giftInShopTextGroup is only in the contents.
            SceneBuilder.Set(bindings, "giftContents", new List<GameObject> { Row("giftMoneyViewRoot"), Row("giftExpiryTextGroup"), Row("giftInShopTextGroup") });
            SceneBuilder.Set(bindings, "giftEntriesWithAlternatingBackgrounds", new List<GameObject> { Row("giftMoneyViewRoot"), Row("giftExpiryTextGroup") });
            // Nine item rows take alternating backgrounds; socketsGroup is also in itemContents
            // above.
            SceneBuilder.Set(bindings, "itemEntriesWithAlternatingBackgrounds", new[] { "quantityGroup", "moneyViewRoot", "itemTypeGroup",
                "cooldownGroup", "slotTypeLineRoot", "kitTextGroup", "expiryTextGroup", "runeRoot", "socketsGroup" }.Select(Row).ToList());
            // Each money field gets a GeneralMoneyView named field plus View, e.g. giftMoneyView
            // becomes giftMoneyViewView, so Replace removes only the placeholder named exactly
            // like the field.
            foreach (var money in new[] { "giftMoneyView", "moneyViewGameObject" }) Replace(bindings, money, ViewBuilder.Build<GeneralMoneyView>(money + "View", rows));
            foreach (var html in new[] { "giftBodyHtmlBuilder", "bodyHtmlBuilder" })
            {
                // Each HTML builder gets a UI transform before it is bound to its field.
                var builder = ViewBuilder.Build<HTMLBuilder>(html + "View", rows);
                ViewBuilder.Ui(builder.gameObject);
                Replace(bindings, html, builder);
            }
            Replace(bindings, "rune", ViewBuilder.Build<ItemInfoRuneView>("runeView", rows));
            // itemGameObject gets a real Item component under the bindings, named
            // itemGameObjectItem.
            WithItem(bindings, "itemGameObject");
            bindings.CopyButton.gameObject.AddComponent<CopyToClipboardButtonWorkaround>();
            // These texts are localization keys rather than final text; the level field holds a
            // %MIN%-%MAX% pattern instead.
            foreach (var (field, key) in new[] { ("itemLevelMinMaxTextField", "%MIN%-%MAX%"), ("kitTextField", "itemInfo.kit"),
                         ("bnschrsTextField", "itemInfo.bnschrs"), ("armbnschrsTextField", "itemInfo.armbnschrs"),
                         ("durabilityTextField", "itemInfo.durability"), ("buyLimitText", "itemInfo.buy_limit"),
                         ("boughtOfLimitText", "itemInfo.bought_of_limit"), ("productField", "itemInfo.product") })
                rows.Find(field).GetComponent<TextMeshProUGUI>().text = key;
            // Each templated row's text (and button) inside the group the view shows only when the item has that row,
            // hidden until an item shows it.
            ShopScene.Under(bindings.DurabilityGroup, bindings.DurabilityTextField);
            ShopScene.Under(bindings.KitTextGroup, bindings.KitTextField, bindings.KitButton);
            ShopScene.Under(bindings.BnschrsTextGroup, bindings.BnschrsTextField, bindings.BnschrsButton);
            ShopScene.Under(bindings.ArmbnschrsTextGroup, bindings.ArmbnschrsTextField);
            ShopScene.Under(bindings.BuyLimitGroup, bindings.BuyLimitText);
            ShopScene.Under(bindings.BoughtOfLimitGroup, bindings.BoughtOfLimitText);
            ShopScene.Under(bindings.RecipeInfoRoot, bindings.ProductField, bindings.ProductButton);
            // Hiding comes after the Under calls, so the texts and buttons they moved are hidden
            // along with their groups.
            foreach (var group in new[] { bindings.DurabilityGroup, bindings.KitTextGroup, bindings.BnschrsTextGroup, bindings.ArmbnschrsTextGroup,
                         bindings.BuyLimitGroup, bindings.BoughtOfLimitGroup, bindings.RecipeInfoRoot })
                group.SetActive(false);
            // The inner view is built beside the bindings, not under them, with a fresh cooldown
            // event for each call.
            return ViewBuilder.Build<ItemInfoInner>("inner", parent, ("bindings", bindings),
                ("onCooldownButtonTrigger", new UnityEvent<AmmunitionGroupInfoContext>()));
        }

        /// <summary>The ammunition group's window: its title, the names of its items (each opens that item's info) and back.</summary>
        private static AmmunitionGroupInfoInstance AmmunitionGroupInfoWindow()
        {
            // The three events are created here and handed in as field values, so the listeners
            // wired below land on the events the window holds.
            var window = ViewBuilder.Prefab<AmmunitionGroupInfoInstance>("AmmunitionGroupInfo", ("ui", Uis.AmmunitionGroupInfo),
                ("layer", UiLayers.Regular), ("articulePrefab", ViewBuilder.Prefab<Prividex.Code.Modules.UI.ItemWorks.Common.ClickableItemName>("ClickableItemName")),
                ("onRun", new UnityEvent()), ("onDone", new UnityEvent()), ("onSetTitle", new UnityEvent<string>()));
            // onSetTitle is private, so the event set by the Prefab call is read back by
            // reflection and wired to the title text's SetText.
            var title = ViewBuilder.Child<TextMeshProUGUI>(window.transform, "title");
            ((UnityEvent<string>)typeof(AmmunitionGroupInfoInstance).GetField("onSetTitle", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(window)).AddListener(title.SetText);
            // Back and close are separate: the back button calls the window's Back, while the
            // close child gets the shared close behaviour.
            ViewBuilder.Child<Button>(window.transform, "backButton").onClick.AddListener(window.Back);
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(window.transform, "close"));
            return window;
        }

        /// <summary>A converged behaviour's fields, set while its object sleeps, as a scene file sets them.</summary>
        private static void Converge(System.Type type, (string field, object value) chatActions)
        {
            // The object is inactive while the component is added and its fields set, so its Awake
            // runs on activation with the registry and register flag in place.
            var go = new GameObject(type.Name);
            go.SetActive(false);
            var component = go.AddComponent(type);
            foreach (var (field, value) in Converged) SceneBuilder.Set(component, field, value);
            // Only the seal and gift forms take the chat menu actions; every other type ignores
            // the pair it is given.
            if (type == typeof(ApplySealCompound) || type == typeof(GiftAnItemCompound)) SceneBuilder.Set(component, chatActions.field, chatActions.value);
            go.SetActive(true);
        }

        /// <summary>A window prefab: the view (or its bindings) on the root, with the config naming it.</summary>
        private static T Window<T>(string name, Uis ui, params (string field, object value)[] fields) where T : Component
        {
            // T may itself be ViewUiConfig, as for the paperdoll windows, in which case the
            // existing config is reused instead of adding a second one.
            var view = ViewBuilder.Prefab<T>(name, fields);
            var config = view.GetComponent<ViewUiConfig>() ?? view.gameObject.AddComponent<ViewUiConfig>();
            // Every window starts on the regular layer; ActionsPopup overrides this afterwards.
            SceneBuilder.Set(config, "ui", ui);
            SceneBuilder.Set(config, "layer", UiLayers.Regular);
            ViewBuilder.Ui(view.gameObject);
            // Every window expects a child named close, which becomes its close button.
            var close = ViewBuilder.Child<RectTransform>(view.transform, "close");
            ViewBuilder.CloseButton(close);
            return view;
        }

        /// <summary>
        /// The inventory: its controller, view and a light skin (tabs by tab tag, rarity and whole-inventory filters,
        /// search, expiry, capacity hint, an item grid of five columns in a viewport of ten rows), and its drag-sort.
        /// </summary>
        internal static Prividex.Code.Modules.UI.Inventory.Inventory Inventory(Transform window)
        {
            // The holder is inactive and parented under the window without keeping world position
            // while its components are wired, and is only activated at the end.
            var holder = new GameObject("Inventory");
            holder.SetActive(false);
            holder.transform.SetParent(window, false);
            var light = ViewBuilder.Build<InventoryBindings>("light", holder.transform,
                ("rarityFilterToggles", new List<Toggle>()), ("itemDummySlotPrefab", ViewBuilder.Prefab<RectTransform>("ItemDummySlot").gameObject));
            var viewport = light.Viewport;
            // Viewport and container both pivot on the top left, matching the pivot ItemPrefab
            // gives each item.
            viewport.pivot = new Vector2(0, 1);
            viewport.sizeDelta = new Vector2(500, 1000);
            ViewBuilder.Ui(light.ItemsContainer).pivot = new Vector2(0, 1);
            // The grid goes on the container, and the ScrollRect is pointed at the viewport and at
            // the container's RectTransform as content.
            light.ItemsContainer.AddComponent<GridLayoutGroup>().constraintCount = 5;
            light.ScrollRect.viewport = viewport;
            light.ScrollRect.content = light.ItemsContainer.GetComponent<RectTransform>();
            // The capacity hint invoker is added with default fields.
            var hint = light.CapacityHintGameObject.AddComponent<SimpleHintInvoker>();
            // first is true only on the first pass, so the TabYourItems tab starts active and the
            // six others inactive.
            var first = true;
            foreach (var tag in new[] { ItemTags.TabYourItems, ItemTags.TabProfessionItems, ItemTags.TabQuestItems, ItemTags.TabMiscItems,
                         ItemTags.TabFashionItems, ItemTags.TabGiftables, ItemTags.TabGiftedItems })
            {
                // Each tab is named after its tag's ToString, e.g. TabQuestItems, and joins the
                // light view's tab group.
                var tab = ViewBuilder.Build<Tab>(tag.ToString(), light.TabGroup.transform, ("tabGroup", light.TabGroup), ("isActive", first),
                    ("linkActivityWithThese", new List<GameObject>()));
                Tagged(tab.gameObject, tag);
                var marks = tab.gameObject.AddComponent<InventoryTabBindings>();
                SceneBuilder.Set(marks, "tab", tab);
                SceneBuilder.Set(marks, "tagImplementationGameObject", tab.gameObject);
                SceneBuilder.Set(marks, "newItemMark", ViewBuilder.Child<RectTransform>(tab.transform, "newItemMark").gameObject);
                first = false;
            }
            // The cast holds because the value passed for rarityFilterToggles is a List<Toggle>;
            // adding to it fills the bindings' own list.
            var rarities = (List<Toggle>)light.RarityFilterToggles;
            foreach (var tag in new[] { ItemTags.Rarity1, ItemTags.Rarity2, ItemTags.Rarity3, ItemTags.Rarity4, ItemTags.Rarity5, ItemTags.Rarity6 })
                rarities.Add(Tagged(ViewBuilder.Child<Toggle>(light.transform, tag.ToString()).gameObject, tag).GetComponent<Toggle>());
            holder.AddComponent<QueueProcessor>();
            var view = holder.AddComponent<InventoryView>();
            // The view gets only the registry pair from Converged; the register flag is not set on
            // it.
            foreach (var (field, value) in Converged.Take(1)) SceneBuilder.Set(view, field, value);
            SceneBuilder.Set(view, "lightInventory", light.gameObject);
            SceneBuilder.Set(view, "darkInventory", ViewBuilder.Child<RectTransform>(holder.transform, "dark").gameObject);
            // This inventory requests the whole inventory, follows equipment changes and adds the
            // whole-inventory filter tag.
            var inventory = holder.AddComponent<Prividex.Code.Modules.UI.Inventory.Inventory>();
            SceneBuilder.Set(inventory, "lightInventory", light.gameObject);
            SceneBuilder.Set(inventory, "requestItemsFor", InventoryRequestVariants.WholeInventory);
            SceneBuilder.Set(inventory, "respondToEquipmentChanges", true);
            SceneBuilder.Set(inventory, "tagsToAdd", new List<ItemTags> { ItemTags.FilterWholeInventory });
            // The sortable wrapper gets the inventory as its controller and is then set back on
            // the inventory, so each refers to the other.
            var container = ViewBuilder.Build<InventorySortableContainerWrapper>("sortable", holder.transform, ("controller", inventory));
            SceneBuilder.Set(inventory, "sortableItemsContainer", container);
            // Sorting works on the wrapper, using the light view's sort toggle and scroll rect and
            // a place-indicator prefab.
            var sorting = ViewBuilder.Build<ItemsContainerSorting>("sorting", holder.transform, ("convergenceScriptableObject", Boot.Registry),
                ("itemsContainer", container), ("sortToggle", light.SortToggle), ("scrollRect", light.ScrollRect),
                ("sortPlaceIndicatorPrefab", ViewBuilder.Prefab<RectTransform>("SortPlaceIndicator").gameObject));
            holder.SetActive(true);
            return inventory;
        }

        /// <summary>
        /// Adds an ItemTagImplementation carrying the tag and returns the same GameObject so calls
        /// can chain, as with the rarity toggles.
        /// </summary>
        private static GameObject Tagged(GameObject go, ItemTags tag)
        {
            var tagImplementation = go.AddComponent<ItemTagImplementation>();
            SceneBuilder.Set(tagImplementation, "itemTag", tag);
            return go;
        }

        /// <summary>
        /// The paperdoll: the avatar and a slot object per slot number (1 to 15; the items are placed where their slot
        /// is), the player model and items from the scene's providers; it follows equipping and unequipping.
        /// </summary>
        private static void Paperdoll(Transform window, GameObject playerModel, GameObject paperdollItems)
        {
            // Sixteen entries let slot numbers index directly, leaving index 0 null; the array is
            // passed to the bindings before it is filled, and as it is the same array the bindings
            // see the slots added below.
            var slots = new GameObject[16];
            var bindings = ViewBuilder.Build<PaperdollBindings>("Paperdoll", window, ("slots", slots));
            for (var slot = 1; slot < slots.Length; slot++)
            {
                // Each slot is a child named after SlotTypes cast from its number; a number with
                // no enum name gives its digits as the name.
                slots[slot] = ViewBuilder.Child<RectTransform>(bindings.transform, ((SlotTypes)slot).ToString()).gameObject;
                // Slots are spread along x at 100 per number, e.g. slot 3 at x 300 and slot 15 at
                // x 1500.
                slots[slot].transform.localPosition = new Vector3(100 * slot, 0);
            }
            // The characterTab and petTab fields get Tabs named characterTabTab and petTabTab in
            // the paperdoll's tab group.
            foreach (var tab in new[] { "characterTab", "petTab" })
                Replace(bindings, tab, ViewBuilder.Build<Tab>(tab + "Tab", bindings.transform, ("tabGroup", bindings.TabGroup),
                    ("linkActivityWithThese", new List<GameObject>())));
            // The compound gets the shared providers' GameObjects and an empty tag list.
            var paperdoll = bindings.gameObject.AddComponent<PaperdollCompound>();
            SceneBuilder.Set(paperdoll, "respondToEquipmentChanges", true);
            SceneBuilder.Set(paperdoll, "playerModelProviderGameObject", playerModel);
            SceneBuilder.Set(paperdoll, "paperdollItemsProviderGameObject", paperdollItems);
            SceneBuilder.Set(paperdoll, "tagsToAdd", new List<ItemTags>());
        }

        /// <summary>The item actions popup: a row per custom action (light and dark rows), trash, put on / take off, cancel.</summary>
        private static ItemCustomActionsBindings ActionsPopup()
        {
            // One row prefab serves as both the light and the dark button.
            var row = ViewBuilder.Prefab<ItemCustomActionButtonBindings>("ActionRow");
            var popup = Window<ItemCustomActionsBindings>("ItemCustomActions", Uis.ItemCustomActions, ("lightButtonPrefab", row), ("darkButtonPrefab", row));
            // Set after Window, replacing its regular layer, so the popup sits on the overlay
            // layer.
            SceneBuilder.Set(popup.GetComponent<ViewUiConfig>(), "layer", UiLayers.Overlay);
            return popup;
        }

        /// <summary>The how-many-times window of an action the item allows several times at once.</summary>
        private static ItemCustomActionMultiInvokerBindings MultiInvoker() =>
            Window<ItemCustomActionMultiInvokerBindings>("ItemCustomActionMultiInvoker", Uis.ItemCustomActionMultiInvoker);

        /// <summary>The trashing window: the item, its title and a stepper for a stack; the commit button also closes it.</summary>
        private static ItemTrashingWindowUiBindings TrashingWindow()
        {
            var window = Window<ItemTrashingWindowUiBindings>("TrashItemWindow", Uis.TrashItemWindow);
            WithItem(window, "itemGameObject");
            // The commit button is also given the close behaviour, so committing closes the
            // window.
            ViewBuilder.CloseButton(window.CommitButton);
            return window;
        }

        /// <summary>The fourteen item action forms, each its window with its fields (item lists in dropdowns).</summary>
        private static IEnumerable<Component> Forms()
        {
            // Each form is built and given its fields before Rooted runs, so dropdowns and items
            // made by the helpers are moved under uiRoot too.
            yield return Rooted(WithDropdown(Window<ApplyRuneToItemBindings>("ApplyRuneToItem", Uis.ApplyRuneToItem), "itemAndTextDropdown"));
            yield return Rooted(WithItem(WithDropdown(Window<PickRuneOutBindings>("PickRuneOut", Uis.PickRuneOut), "itemAndTextDropdown"), "itemGameObject"));
            yield return Rooted(WithItem(WithDropdown(Window<DestroyItemRuneBindings>("DestroyRune", Uis.DestroyRune), "itemAndTextDropdown"), "itemGameObject"));
            // The encrust form's toggle prefab is a SlotToggle prefab with a Toggle added to it.
            var toggle = ViewBuilder.Prefab<ToggleBindings>("SlotToggle").gameObject.AddComponent<Toggle>();
            yield return Rooted(WithDropdown(Window<EncrustItemBindings>("EncrustItem", Uis.EncrustItem, ("togglePrefab", toggle)), "itemAndTextDropdown"));
            // PickGemOut gets two dropdowns, itemDropdown and gemDropdown, each with its own parts
            // holder.
            yield return Rooted(WithDropdown(WithDropdown(Window<PickGemOutBindings>("PickGemOut", Uis.PickGemOut), "itemDropdown"), "gemDropdown"));
            yield return Rooted(WithDropdown(Window<EnchantItemBindings>("EnchantItem", Uis.EnchantItem), "itemAndTextDropdown"));
            yield return Rooted(WithDropdown(Window<DisenchantItemBindings>("DisenchantItem", Uis.DisenchantItem), "itemAndTextDropdown"));
            yield return Rooted(WithDropdown(Window<ImproveItemBindings>("ImproveItem", Uis.ImproveItem), "itemAndTextDropdown"));
            // UseKrine gets its leftItem before its layout.
            yield return Rooted(WithLayout(WithItem(Window<UseKrineBindings>("UseKrine", Uis.UseKrine), "leftItem")));
            yield return Rooted(WithLayout(Window<UnpackItemBindings>("UnpackItem", Uis.UnpackItem)));
            var seal = Window<ApplySealBindings>("ApplySeal", Uis.ApplySeal);
            // The seal form's money bar field gets a GeneralMoneyView built under the form.
            yield return Rooted(Replace(seal, "moneyBar", ViewBuilder.Build<GeneralMoneyView>("moneyBarView", seal.transform)));
            yield return Rooted(WithDropdown(Window<GiftAnItemBindings>("GiftAnItem", Uis.GiftAnItem), "itemAndTextDropdown"));
            var transfor = Window<TransforBindings>("Transfor", Uis.Transfor);
            // Transfor gets four Item components, one per position field.
            foreach (var item in new[] { "topItem", "centreItem", "leftItem", "rightItem" }) WithItem(transfor, item);
            yield return Rooted(transfor);
            yield return Rooted(Window<MurderBindings>("Murder", Uis.Murder));
        }

        /// <summary>A form whose root (uiRoot) it hides while its lists load: the form's controls go under that root.</summary>
        private static T Rooted<T>(T bindings) where T : Component
        {
            var root = bindings.transform.Find("uiRoot");
            // A form without a uiRoot child is returned unchanged.
            if (root == null) return bindings;
            // Children are copied to a list first, since reparenting while iterating the transform
            // would change what is iterated; uiRoot itself and close stay at the top.
            foreach (var child in bindings.transform.Cast<Transform>().ToList())
                if (child != root && child.name != "close") child.SetParent(root, false);
            return bindings;
        }

        /// <summary>Puts a field's own child in place of the plain one built for it.</summary>
        internal static T Replace<T>(T bindings, string field, Component value) where T : Component
        {
            // The placeholder is the child named exactly as the field; it is destroyed at once
            // unless it is the value itself.
            var placeholder = bindings.transform.Find(field);
            if (placeholder != null && placeholder != value.transform) Object.DestroyImmediate(placeholder.gameObject);
            // The field must be a non-public instance field found on the bindings' runtime type,
            // or GetField returns null and this throws; a GameObject-typed field gets
            // value.gameObject, any other gets the component.
            SceneBuilder.Set(bindings, field, bindings.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).FieldType == typeof(GameObject)
                ? value.gameObject : value);
            return bindings;
        }

        /// <summary>The vertical layout a form measures its controls with.</summary>
        private static T WithLayout<T>(T bindings) where T : Component
        {
            // The layout is a child named controlsLayoutGroup that gets a UI transform and is
            // bound to controlsLayout.
            var layout = ViewBuilder.Build<MyVerticalLayoutGroup>("controlsLayoutGroup", bindings.transform);
            ViewBuilder.Ui(layout.gameObject);
            return Replace(bindings, "controlsLayout", layout);
        }

        /// <summary>Puts the pooled item's component on the object a form's field names, so the form can show a model in it.</summary>
        internal static T WithItem<T>(T bindings, string field) where T : Component
        {
            // The Item child is named field plus Item, e.g. leftItem becomes leftItemItem.
            var item = ViewBuilder.Build<Item>(field + "Item", bindings.transform);
            ViewBuilder.Ui(item.gameObject);
            return Replace(bindings, field, item);
        }

        /// <summary>An item dropdown: its header, its list (entries from the pool, made from an entry prefab) and its data.</summary>
        private static T WithDropdown<T>(T bindings, string field) where T : Component
        {
            // Each dropdown gets its own entry prefab, a holder named field plus Parts, a factory
            // given the registry as convergenceObject, and an empty data list.
            var entry = ViewBuilder.Prefab<ItemAndTextDropdownItem>("DropdownEntry");
            var holder = ViewBuilder.Child<RectTransform>(bindings.transform, field + "Parts");
            var factory = ViewBuilder.Build<ItemAndTextDropdownItemFactory>("factory", holder, ("convergenceObject", Boot.Registry), ("itemPrefab", entry));
            var data = ViewBuilder.Build<ItemAndTextDropdownDataProvider>("data", holder, ("data", new List<ItemAndTextDropdownItemData>()));
            // The dropdown is named field plus Dropdown and bound to the field through Replace.
            return Replace(bindings, field, ViewBuilder.Build<ItemAndTextDropdown>(field + "Dropdown", bindings.transform, ("itemFactory", factory), ("dataProvider", data)));
        }
    }
}

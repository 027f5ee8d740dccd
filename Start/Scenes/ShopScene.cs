/*
 * Builds the shop: three service objects, the shop window, the buy window and the discount window.
 * The item factory receives the card and badge prefabs made by Card and Badge. Each window starts
 * as a view-builder prefab whose children the helpers below then rework. Replace swaps a
 * builder-made child for a richer object, Under moves parts beneath the object that groups them,
 * and Child and Text make plain new children. Windows are registered through Window, which defers
 * to ClansScene.Window and then sets customCloseLogic.
 */
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.Shop;
using Prividex.Code.Modules.UI.Shop.AllMoneyDisplay;
using Prividex.Code.Modules.UI.Shop.BuyWindow;
using Prividex.Code.Modules.UI.Shop.Instance;
using Prividex.Code.Modules.UI.Shop.Items;
using Prividex.Code.Modules.UI.Shop.ShopDiscountChoice;
using Prividex.Code.Modules.UI.Shop.Tabs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The shop (199): its launcher (it opens on the Shop state), paths, the factory of its item cards and badges, and
    /// its windows in their plainest form: the shop (title, tabs, money, filters, a card per item), the buy window
    /// (the item, a quantity stepper and the price) and the discount choice.
    /// </summary>
    internal static class ShopScene
    {
        /// <summary>
        /// Expression-bodied, so Boot.Registry is read again on every use and a fresh pair is made
        /// each time.
        /// </summary>
        private static (string, object) Convergence => ("convergence", Boot.Registry);

        public static void Build()
        {
            SceneBuilder.Add<ShopLaunchController>("Shop", Convergence);
            SceneBuilder.Add<ShopPathsProvider>("ShopPathsProvider", Convergence);
            // Card and Badge run here, before the factory is added, and only their game objects
            // are passed on.
            SceneBuilder.Add<ShopItemsFactory>("ShopItemsFactory", Convergence, ("shopItemPrefab", Card().gameObject), ("shopBadgeItemPrefab", Badge().gameObject));

            // The rarity toggle list starts empty; the rarity loop below fills it.
            var bindings = ViewBuilder.Prefab<ShopInstanceBindings>("Shop", ("rarityFilterToggles", new List<Toggle>()));
            var tab = ViewBuilder.Prefab<Tab>("tab", ("linkActivityWithThese", new List<GameObject>()));
            // The tab prefab loses the TabGroup object the builder made for it, and the field is
            // cleared, so the prefab carries no group of its own.
            Object.DestroyImmediate(SceneBuilder.Get<TabGroup>(tab, "tabGroup").gameObject);
            SceneBuilder.Set(tab, "tabGroup", null);
            tab.gameObject.AddComponent<ShopTabBindings>();
            SceneBuilder.Set(tab.GetComponent<ShopTabBindings>(), "nameField", Text(tab.transform, "name", ""));
            Replace(bindings, "tabPrefab", tab.gameObject);
            // Each of the four money fields has its builder-made child destroyed and replaced by a
            // GeneralMoneyView built under the shop.
            foreach (var money in new[] { "playerCoinsRoot", "playerPremiumsRoot", "playerTeethRoot", "clanMoneyViewGameObject" })
                Replace(bindings, money, Money(money, bindings.transform).gameObject);
            // The three player views are grouped under PlayerMoneyRoot. The clan view, read back
            // by field name, goes under ClanMoneyRoot.
            Under(bindings.PlayerMoneyRoot, bindings.PlayerCoinsRoot.transform, bindings.PlayerPremiumsRoot.transform, bindings.PlayerTeethRoot.transform);
            Under(bindings.ClanMoneyRoot, SceneBuilder.Get<GameObject>(bindings, "clanMoneyViewGameObject").transform);
            Under(bindings.ClanMoneyToggleRoot, bindings.UseClanMoneyFilter);
            Under(bindings.ItemsContainer, bindings.NoItemsIndicator.transform);
            // One toggle per rarity, six in all. Each is parented to the shop and tagged with its
            // rarity through an ItemTagImplementation.
            foreach (var rarity in new[] { ItemTags.Rarity1, ItemTags.Rarity2, ItemTags.Rarity3, ItemTags.Rarity4, ItemTags.Rarity5, ItemTags.Rarity6 })
            {
                var toggle = new GameObject(rarity.ToString()).AddComponent<Toggle>();
                toggle.transform.SetParent(bindings.transform, false);
                SceneBuilder.Set(toggle.gameObject.AddComponent<ItemTagImplementation>(), "itemTag", rarity);
                ((List<Toggle>)bindings.RarityFilterToggles).Add(toggle);
            }
            var payItem = ViewBuilder.Prefab<Item>("payItem");
            // The all-money display is added to the existing AllMoneyDisplay object. Its pay items
            // container is a new empty child of the display.
            var display = bindings.AllMoneyDisplay.AddComponent<ShopAllMoneyDisplay>();
            SceneBuilder.Set(display, "payItemPrefab", payItem.gameObject);
            SceneBuilder.Set(display, "payItemsContainer", Child(display.transform, "payItems"));
            Under(bindings.AllMoneyDisplay, bindings.AllMoneyDisplayCloseButton);

            // The view and the controller both receive the registry and the same bindings. Each is
            // fetched back with GetComponent after AddComponent.
            SceneBuilder.Set(bindings.gameObject.AddComponent<ShopInstanceView>(), "bindings", bindings);
            SceneBuilder.Set(bindings.GetComponent<ShopInstanceView>(), "convergence", Boot.Registry);
            var controller = bindings.gameObject.AddComponent<ShopInstanceController>();
            SceneBuilder.Set(controller, "convergence", Boot.Registry);
            SceneBuilder.Set(controller, "bindings", bindings);
            ViewBuilder.CloseButton(Child(bindings.transform, "closeButton").transform);
            // Only the shop passes true for both customCloseLogic and persistent. The buy and
            // discount windows keep the false defaults.
            Window(bindings, Uis.Shop, UiLayers.Regular, true, true);

            // Money with a null parent yields a parentless prefab. The next line moves it under
            // the buy window together with the item.
            var buy = ViewBuilder.Prefab<BuyShopItemWindowCompound>("BuyShopItem",
                ("itemGameObject", ViewBuilder.Prefab<Item>("item").gameObject), ("moneyViewGameObject", Money("price", null).gameObject));
            Under(buy.gameObject, SceneBuilder.Get<GameObject>(buy, "itemGameObject").transform, SceneBuilder.Get<GameObject>(buy, "moneyViewGameObject").transform);
            // Both the commit button and the new close child get ViewBuilder.CloseButton.
            ViewBuilder.CloseButton(SceneBuilder.Get<Button>(buy, "commitButton"));
            ViewBuilder.CloseButton(Child(buy.transform, "closeButton").transform);
            Window(buy, Uis.BuyShopItem, UiLayers.Overlay);

            var entry = ViewBuilder.Prefab<ShopDiscountEntryCompound>("discount", Convergence);
            // The entry's description text keeps the %1 placeholder.
            SceneBuilder.Get<TextMeshProUGUI>(entry, "descriptionField").text = "%1 off";
            var discounts = ViewBuilder.Prefab<ShopDiscountChoiceWindowCompound>("ShopDiscountChoice", ("entryPrefab", entry.gameObject));
            ViewBuilder.CloseButton(SceneBuilder.Get<Button>(discounts, "okButton"));
            Window(discounts, Uis.ShopDiscountChoice, UiLayers.Overlay);
        }

        /// <summary>An item card: the item, its titles, the price now and before a discount, its badges, the hit zone.</summary>
        private static ShopItemExtensionBindings Card()
        {
            // The item view is built as a separate prefab, and the next line reparents it under
            // the card.
            var card = ViewBuilder.Prefab<ShopItemExtensionBindings>("ShopItem", ("itemItself", ViewBuilder.Prefab<Item>("item").gameObject),
                ("availableElements", new List<GameObject>()), ("unavailableElements", new List<GameObject>()));
            SceneBuilder.Get<GameObject>(card, "itemItself").transform.SetParent(card.transform, false);
            // For each of the three prices, the builder's child is replaced by a money view and
            // moved under SimpleMoneyRoot, so all three end up side by side there.
            foreach (var money in new[] { "simpleMoneyNominalRoot", "simpleMoneyWasRoot", "simpleMoneyNowRoot" })
            {
                Replace(card, money, Money(money, card.transform).gameObject);
                Under(card.SimpleMoneyRoot, SceneBuilder.Get<GameObject>(card, money).transform);
            }
            // Each title field is listed among the elements of its own state: the available one
            // under available, the unavailable one under unavailable.
            card.AvailableElements.Add(card.AvailableTitleField.gameObject);
            card.UnavailableElements.Add(card.UnavailableTitleField.gameObject);
            card.YouHaveTextField.text = "shop.you_have";
            SceneBuilder.Set(card.gameObject.AddComponent<ShopItemViewExtension>(), "convergence", Boot.Registry);
            return card;
        }

        /// <summary>A badge price: the badge item with its price now and before a discount.</summary>
        private static ShopBadgeItemViewExtension Badge()
        {
            // The badge is an Item prefab, and the price extension goes on the same object.
            var badge = ViewBuilder.Prefab<Item>("ShopBadge");
            var prices = badge.gameObject.AddComponent<ShopBadgeItemViewExtension>();
            // wasGroup is a new child with wasField made inside it, while nowField is a direct
            // child of the badge.
            var was = Child(badge.transform, "wasGroup");
            SceneBuilder.Set(prices, "wasGroup", was);
            SceneBuilder.Set(prices, "wasField", Text(was.transform, "wasField", ""));
            SceneBuilder.Set(prices, "nowField", Text(badge.transform, "nowField", ""));
            return prices;
        }

        /// <summary>
        /// A money view (GeneralMoneyView): the coins, crystals, teeth and articules, each amount in its group.
        /// </summary>
        internal static GeneralMoneyView Money(string name, Transform parent)
        {
            // A null parent gives a parentless prefab, as the buy window's price uses. Otherwise
            // the view is built as a child of parent.
            var view = parent == null ? ViewBuilder.Prefab<GeneralMoneyView>(name) : ViewBuilder.Build<GeneralMoneyView>(name, parent);
            // Each amount field moves under its own group, pairing coin, premium, teeth and
            // articule one to one.
            Under(SceneBuilder.Get<GameObject>(view, "coinGroup"), SceneBuilder.Get<TextMeshProUGUI>(view, "coinField"));
            Under(SceneBuilder.Get<GameObject>(view, "premiumGroup"), SceneBuilder.Get<TextMeshProUGUI>(view, "premiumField"));
            Under(SceneBuilder.Get<GameObject>(view, "teethGroup"), SceneBuilder.Get<TextMeshProUGUI>(view, "teethField"));
            Under(SceneBuilder.Get<GameObject>(view, "articuleGroup"), SceneBuilder.Get<TextMeshProUGUI>(view, "articuleField"));
            return view;
        }

        /// <summary>A window prefab (ClansScene.Window) whose closing goes through its close-call responders.</summary>
        private static void Window(Component prefab, Uis ui, UiLayers layer, bool customCloseLogic = false, bool persistent = false)
        {
            // persistent is forwarded by name. customCloseLogic is set afterwards on the
            // ViewUiConfig read from the prefab.
            ClansScene.Window(prefab, ui, layer, persistent: persistent);
            SceneBuilder.Set(prefab.GetComponent<ViewUiConfig>(), "customCloseLogic", customCloseLogic);
        }

        /// <summary>Puts another object in the place of the child the view builder made for a field.</summary>
        internal static void Replace(Component view, string field, GameObject value)
        {
            // DestroyImmediate removes the old child at once, before the field is pointed at its
            // replacement.
            Object.DestroyImmediate(SceneBuilder.Get<GameObject>(view, field));
            SceneBuilder.Set(view, field, value);
        }

        /// <summary>Puts the parts the view builder made beside each other under the object that shows them together.</summary>
        internal static void Under(GameObject holder, params Component[] parts)
        {
            // Passing false to SetParent keeps each part's local position, rotation and scale
            // rather than its world placement.
            foreach (var part in parts) part.transform.SetParent(holder.transform, false);
        }

        internal static GameObject Child(Transform parent, string name)
        {
            // A bare object with only a Transform. The smithy passes a null parent here, which
            // leaves the object at the scene root.
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return child;
        }

        internal static TextMeshProUGUI Text(Transform parent, string name, string text)
        {
            // Built on Child, so the same naming and parenting rules apply; the text is set once
            // here.
            var field = Child(parent, name).AddComponent<TextMeshProUGUI>();
            field.text = text;
            return field;
        }
    }
}

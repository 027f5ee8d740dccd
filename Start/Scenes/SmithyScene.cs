/*
 * Builds the smithy: a launcher, the smithy window with a craft tab and a drill tab, and the
 * instant craft window. Build makes the window's bindings, then Craft and Drill each return a
 * content object under the window, and each content becomes the linked object of one tab. Inside
 * each content, Converge adds the data, paths, factory and compound components with the registry
 * pairs. The view builder makes the bindings and the selection part, and reparenting calls nest
 * the builder's flat children into their groups. Grid sizes the recipe and item lists, and Item
 * makes the item views.
 */
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.SimpleHint;
using Prividex.Code.Modules.UI.Smithy;
using Prividex.Code.Modules.UI.Smithy.Instance;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.InstantCraft;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.SelectionSubContent;
using Prividex.Code.Modules.UI.Smithy.Instance.DrillContent;
using Prividex.Code.Modules.UI.Smithy.Instance.DrillContent.Data;
using Prividex.Code.Modules.UI.Smithy.Instance.DrillContent.SelectionSubContent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The smithy (201): its launcher (it opens on the Smithy state) and its windows in their plainest form: the smithy
    /// with its craft tab (professions, the recipes' grid and filters, the chosen recipe with its resources, amount,
    /// start, stop and instant buy, dropping a profession) and drill tab (colours, the items' grid, the chosen item with
    /// its drills), and the instant craft window.
    /// </summary>
    internal static class SmithyScene
    {
        /// <summary>
        /// Builds a new two-pair array on every read, so each use of Converged[0] or Converged[1]
        /// allocates. It pairs the registry with registerInConvergence set to true.
        /// </summary>
        private static (string, object)[] Converged => new (string, object)[] { ("convergenceScriptableObject", Boot.Registry), ("registerInConvergence", true) };

        public static void Build()
        {
            SceneBuilder.Add<SmithyLaunchController>("Smithy", Converged);

            // The tabs list starts empty, and the loop below adds both tabs to it.
            var bindings = ViewBuilder.Prefab<SmithyInstanceBindings>("Smithy", ("tabs", new List<Tab>()));
            // Layout creates tabsLayout, stores it in the bindings' field and moves the tab group
            // under it. The two tabs are then built under that layout.
            var tabs = Layout(bindings, "tabsLayout");
            var craft = Craft(bindings.transform);
            var drill = Drill(bindings.transform);
            // Craft is built before Drill. Each tuple pairs a content object with the name used
            // both in the tab's object name and as its technicalName.
            foreach (var (content, name) in new[] { (craft, "craft"), (drill, "drill") })
            {
                // isActive is true only for craft, so the craft tab starts active. Each tab's
                // linkActivityWithThese holds only its own content object.
                var tab = ViewBuilder.Build<Tab>(name + "Tab", tabs.transform, ("tabGroup", bindings.TabGroup), ("isActive", name == "craft"),
                    ("linkActivityWithThese", new List<GameObject> { content }));
                SceneBuilder.Set(tab.gameObject.AddComponent<SmithyInstanceTabExtensions>(), "technicalName", name);
                SceneBuilder.Get<List<Tab>>(bindings, "tabs").Add(tab);
            }
            Converge<SmithyInstancePathsProvider>(bindings.gameObject);
            // The compound gets the same bindings the tabs were added to.
            SceneBuilder.Set(Converge<SmithyInstanceCompound>(bindings.gameObject), "bindings", bindings);
            ViewBuilder.CloseButton(ShopScene.Child(bindings.transform, "closeButton").transform);
            // Repeats ShopScene.Window inline: a persistent window on the regular layer, then
            // customCloseLogic set to true on its ViewUiConfig.
            ClansScene.Window(bindings, Uis.Smithy, UiLayers.Regular, persistent: true);
            SceneBuilder.Set(bindings.GetComponent<ViewUiConfig>(), "customCloseLogic", true);

            // Item with a null parent gives a parentless prefab, which the next line moves beneath
            // the instant craft window.
            var instant = ViewBuilder.Prefab<InstantCraftCompound>("InstantCraft", Converged[0], Converged[1], ("itemGameObject", Item("item", null)));
            ShopScene.Under(instant.gameObject, SceneBuilder.Get<GameObject>(instant, "itemGameObject").transform);
            ViewBuilder.CloseButton(ShopScene.Child(instant.transform, "closeButton").transform);
            ClansScene.Window(instant, Uis.InstantCraft, UiLayers.Overlay);
        }

        /// <summary>The craft tab: its data and paths, the recipes' factory, the list with its filters and the chosen recipe.</summary>
        private static GameObject Craft(Transform window)
        {
            // A plain child of the window. The craft tab built in Build links its activity to this
            // object.
            var content = ShopScene.Child(window, "craft");
            Converge<CraftPathsProvider>(content);
            Converge<CraftRecipesDataProvider>(content);
            // Recipe makes both prefabs, named recipe and compactRecipe. They go to the factory's
            // large and compact fields, the second one set through GetComponent.
            SceneBuilder.Set(Converge<CraftRecipesFactory>(content), "largeRecipePrefab", Recipe("recipe").gameObject);
            SceneBuilder.Set(content.GetComponent<CraftRecipesFactory>(), "compactRecipePrefab", Recipe("compactRecipe").gameObject);

            // Same treatment as the shop's tab prefab: the builder's TabGroup object is destroyed
            // and the field cleared, leaving the profession tab without a group.
            var tab = ViewBuilder.Prefab<Tab>("profession", ("linkActivityWithThese", new List<GameObject>()));
            Object.DestroyImmediate(SceneBuilder.Get<TabGroup>(tab, "tabGroup").gameObject);
            SceneBuilder.Set(tab, "tabGroup", null);
            var professionTab = tab.gameObject.AddComponent<CraftTabExtensions>();
            // The title text keeps the [r1] and [r2] placeholders.
            SceneBuilder.Set(professionTab, "titleField", ShopScene.Text(tab.transform, "title", "[r1] ([r2])"));
            // The hint invoker sits on its own child of the tab, and that child's object is what
            // the profession tab stores.
            var hint = ShopScene.Child(tab.transform, "hint").AddComponent<SimpleHintInvoker>();
            SceneBuilder.Set(professionTab, "hintInvokerGameObject", hint.gameObject);

            // Rarities makes the six filter toggles as children of content, not of the bindings.
            var bindings = ViewBuilder.Build<CraftBindings>("bindings", content.transform, ("rarityFilterToggles", Rarities(content.transform)));
            ShopScene.Replace(bindings, "tabPrefab", tab.gameObject);
            Layout(bindings, "tabsLayout");
            ShopScene.Under(bindings.TabsLayout.gameObject, bindings.TabsContainer.transform);
            // Large recipes get 2 columns and compact ones 4, so Grid gives cells 300 and 150
            // wide. Both containers are moved into the same RecipesViewport.
            foreach (var container in new[] { bindings.LargeRecipesContainer, bindings.CompactRecipesContainer })
                Grid(container, container == bindings.LargeRecipesContainer ? 2 : 4, bindings.RecipesViewport);
            ShopScene.Under(bindings.ClockRoot, bindings.ClockTimeTextField);
            ShopScene.Under(bindings.DropProfessionRoot, bindings.DropProfessionButton);
            ShopScene.Under(bindings.UseClanMoneyToggleRoot, bindings.UseClanMoneyToggle);

            // The amounts text keeps the %need% and %have% placeholders.
            var resource = ViewBuilder.Prefab<CraftResourceCompound>("resource", ("itemGameObject", Item("item", null)));
            ShopScene.Under(resource.gameObject, SceneBuilder.Get<GameObject>(resource, "itemGameObject").transform);
            SceneBuilder.Get<TextMeshProUGUI>(resource, "amountsTextField").text = "%need%/%have%";
            // Both state objects start with no parent. The loop below moves them under MainPart
            // with the other parts.
            var whileCrafting = ShopScene.Child(null, "whileCrafting");
            var whileNotCrafting = ShopScene.Child(null, "whileNotCrafting");
            // The selection part is built under content with only the registry pair, without
            // registerInConvergence.
            var selection = ViewBuilder.Build<CraftSelectionSubContentCompound>("selection", content.transform, Converged[0]);
            var selected = SceneBuilder.Get<CraftSelectionSubContentBindings>(selection, "bindings");
            // The resource prefab replaces the builder's child, and the result item is built as a
            // child of the selection bindings before it replaces its field.
            ShopScene.Replace(selected, "resourceItemPrefab", resource.gameObject);
            ShopScene.Replace(selected, "resultItem", Item("resultItem", selected.transform));
            // 0.5 is the alpha used while the controls are not interactable.
            SceneBuilder.Set(selected, "controlsNotInteractableAlpha", 0.5f);
            SceneBuilder.Set(selected, "activeWhileCrafting", new List<GameObject> { whileCrafting });
            SceneBuilder.Set(selected, "activeWhileNotCrafting", new List<GameObject> { whileNotCrafting });
            // Every listed part is first moved under MainPart, and the three Under calls after the
            // loop move some of them deeper, so they must follow it. For example,
            // ControlsInteractivityCanvasGroup lands under MainPart here and then under
            // whileNotCrafting, which itself sits under MainPart.
            foreach (var part in new Component[] { selected.RecipeTitleField, selected.RecipeMasteryField, selected.RecipeMyMasteryField, selected.RecipeClanMasteryField,
                         selected.ResultTitleField, SceneBuilder.Get<GameObject>(selected, "resultItem").transform, selected.ResourcesContainer.transform,
                         selected.InsufficientResourcesIndicator.transform, selected.InsufficientMasteryIndicator.transform, selected.PiecesLeftField,
                         selected.CurrentTimeField, selected.TotalTimeField, selected.ControlsInteractivityCanvasGroup, whileCrafting.transform, whileNotCrafting.transform })
                part.transform.SetParent(selected.MainPart.transform, false);
            // The stepper and craft button go into the canvas group, the group into
            // whileNotCrafting, and cancel and boost into whileCrafting. Each set then lives under
            // the state object it belongs to.
            ShopScene.Under(selected.ControlsInteractivityCanvasGroup.gameObject, selected.AmountStepper, selected.CraftButton);
            ShopScene.Under(whileNotCrafting, selected.ControlsInteractivityCanvasGroup);
            ShopScene.Under(whileCrafting, selected.CancelButton, selected.BoostButton);
            // The texts are the localization's keys (the views localize them).
            selected.InstructionsField.text = "craft.instructions";
            selected.RecipeTitleField.text = "craft.recipe_title";
            selected.RecipeMasteryField.text = "craft.mastery";
            selected.RecipeMyMasteryField.text = "craft.my_mastery";
            selected.RecipeClanMasteryField.text = "craft.clan_mastery";
            selected.ResultTitleField.text = "craft.result_title";
            selected.PiecesLeftField.text = "craft.pieces_left";
            selected.CurrentTimeField.text = "craft.time_one";
            selected.TotalTimeField.text = "craft.time_all";

            // The compound is added last, once its bindings and selection part exist, and is given
            // both.
            var compound = Converge<CraftCompound>(content);
            SceneBuilder.Set(compound, "bindings", bindings);
            SceneBuilder.Set(compound, "selectionSubContent", selection);
            return content;
        }

        /// <summary>A recipe in the list: its item, title (for enough mastery or not), progress, favourite buttons.</summary>
        private static CraftRecipeCompound Recipe(string name)
        {
            // Only the registry pair is passed, without registerInConvergence. The button and
            // colour lists start empty.
            var recipe = ViewBuilder.Prefab<CraftRecipeCompound>(name, Converged[0], ("itemGameObject", Item("item", null)),
                ("selectionButtons", new List<Button>()), ("colorIndicators", new List<CraftRecipeColor>()));
            ShopScene.Under(recipe.gameObject, SceneBuilder.Get<GameObject>(recipe, "itemGameObject").transform);
            // A single select button, made as a new child of the recipe, fills the selection list.
            SceneBuilder.Get<List<Button>>(recipe, "selectionButtons").Add(ShopScene.Child(recipe.transform, "selectButton").AddComponent<Button>());
            // Both title fields, for sufficient and for insufficient mastery, get the same key.
            foreach (var field in new[] { "titleFieldForSufficientMastery", "titleFieldForInsufficientMastery" })
                SceneBuilder.Get<TextMeshProUGUI>(recipe, field).text = "craft.recipe";
            SceneBuilder.Get<TextMeshProUGUI>(recipe, "inProgressField").text = "craft.in_progress";
            SceneBuilder.Get<TextMeshProUGUI>(recipe, "inQueueField").text = "craft.in_queue";
            return recipe;
        }

        /// <summary>The drill tab: its data and paths, the items' factory, the colour tabs, the items' grid and the chosen item.</summary>
        private static GameObject Drill(Transform window)
        {
            // Mirrors Craft but with one item prefab in place of two recipe sizes, and colour tabs
            // in place of profession tabs.
            var content = ShopScene.Child(window, "drill");
            Converge<DrillPathsProvider>(content);
            Converge<DrillDataProvider>(content);
            var item = ViewBuilder.Prefab<DrillItemCompound>("drillItem", Converged[0], ("itemGameObject", Item("item", null)), ("selectionButtons", new List<Button>()));
            ShopScene.Under(item.gameObject, SceneBuilder.Get<GameObject>(item, "itemGameObject").transform);
            SceneBuilder.Get<List<Button>>(item, "selectionButtons").Add(ShopScene.Child(item.transform, "selectButton").AddComponent<Button>());
            SceneBuilder.Get<TextMeshProUGUI>(item, "titleField").text = "drill.item";
            SceneBuilder.Get<TextMeshProUGUI>(item, "drillSlotsField").text = "drill.slots";
            // The factory is added only after the item prefab is complete, and is given it.
            SceneBuilder.Set(Converge<DrillItemsFactory>(content), "itemPrefab", item.gameObject);

            var tab = ViewBuilder.Prefab<Tab>("color", ("linkActivityWithThese", new List<GameObject>()));
            Object.DestroyImmediate(SceneBuilder.Get<TabGroup>(tab, "tabGroup").gameObject);
            SceneBuilder.Set(tab, "tabGroup", null);
            // The colour tab's title keeps the %color% placeholder.
            SceneBuilder.Set(tab.gameObject.AddComponent<DrillTabExtension>(), "titleField", ShopScene.Text(tab.transform, "title", "%color%"));
            var bindings = ViewBuilder.Build<DrillBindings>("bindings", content.transform);
            ShopScene.Replace(bindings, "tabPrefab", tab.gameObject);
            Layout(bindings, "tabsLayout");
            ShopScene.Under(bindings.TabsLayout.gameObject, bindings.TabsContainer.transform);
            // Three columns give cells 200 wide and 100 high inside ItemsViewport.
            Grid(bindings.ItemsContainer, 3, bindings.ItemsViewport);

            var selection = ViewBuilder.Build<DrillSelectionSubContentCompound>("selection", content.transform, Converged[0]);
            var selected = SceneBuilder.Get<DrillSelectionSubContentBindings>(selection, "bindings");
            // Both items are built as children of the selection bindings, then replace the
            // builder's children for their fields.
            ShopScene.Replace(selected, "itemToDrillGameObject", Item("itemToDrill", selected.transform));
            ShopScene.Replace(selected, "drillItemGameObject", Item("drill", selected.transform));
            SceneBuilder.Set(selected, "controlsNotInteractableAlpha", 0.5f);
            foreach (var part in new Component[] { selected.ItemTitleField, selected.ColorField, selected.SlotsField, selected.DrillTimeField, selected.RelaxTimeField,
                         SceneBuilder.Get<GameObject>(selected, "itemToDrillGameObject").transform, selected.DrillItemGroup.transform, selected.NoDrillsIndicator.transform,
                         selected.ControlsInteractivityCanvasGroup })
                part.transform.SetParent(selected.MainPart.transform, false);
            // The drill item moves into DrillItemGroup, which the loop above has already placed
            // under MainPart.
            ShopScene.Under(selected.DrillItemGroup, SceneBuilder.Get<GameObject>(selected, "drillItemGameObject").transform);
            // The stepper and drill button share the canvas group that controls their
            // interactivity.
            ShopScene.Under(selected.ControlsInteractivityCanvasGroup.gameObject, selected.AmountStepper, selected.DrillButton);
            selected.InstructionsField.text = "Choose an item to drill.";
            selected.ItemTitleField.text = "drill.title";
            selected.ColorField.text = "drill.color";
            selected.SlotsField.text = "drill.slots";
            selected.DrillTimeField.text = "drill.time";
            selected.RelaxTimeField.text = "drill.rest";

            SceneBuilder.Set(Converge<DrillCompound>(content), "bindings", bindings);
            SceneBuilder.Set(content.GetComponent<DrillCompound>(), "selectionSubContent", selection);
            return content;
        }

        /// <summary>A converged behaviour on the object (registered in the registry), its fields set before it wakes.</summary>
        private static T Converge<T>(GameObject on) where T : Component
        {
            // After AddComponent, both pairs of Converged are set on the new component, so every
            // component made here gets the registry and registerInConvergence set to true.
            var component = on.AddComponent<T>();
            foreach (var (field, value) in Converged) SceneBuilder.Set(component, field, value);
            return component;
        }

        /// <summary>The tabs' layout (a horizontal layout group) the view's field names, with the tab group under it.</summary>
        private static MyHorizontalLayoutGroup Layout(Component bindings, string field)
        {
            // Built as a child of the bindings' object and named after the field it fills.
            var layout = ViewBuilder.Build<MyHorizontalLayoutGroup>(field, bindings.transform);
            SceneBuilder.Set(bindings, field, layout);
            // The bindings must already hold a tabGroup component; its object is moved into the
            // layout.
            SceneBuilder.Get<TabGroup>(bindings, "tabGroup").transform.SetParent(layout.transform, false);
            return layout;
        }

        /// <summary>A grid of cells placed by hand in a viewport of 600 by 1000 (cells 100 high, up to ten rows showing).</summary>
        private static void Grid(GameObject container, int columns, RectTransform viewport)
        {
            var grid = container.AddComponent<GridLayoutGroup>();
            grid.constraintCount = columns;
            // Integer division: 600 / 2 = 300, 600 / 3 = 200, 600 / 4 = 150. A count that does not
            // divide 600, such as 7, truncates to 85, and a count of 0 throws
            // DivideByZeroException.
            grid.cellSize = new Vector2(600 / columns, 100);
            // A pivot of (0, 1) is the viewport's top-left corner.
            viewport.pivot = new Vector2(0, 1);
            // A height of 1000 fits ten rows of 100-high cells.
            viewport.sizeDelta = new Vector2(600, 1000);
            // The container's pivot is also top-left, matching the viewport it is moved into.
            ViewBuilder.Ui(container).pivot = new Vector2(0, 1);
            // Passing false keeps the container's local placement while it becomes the viewport's
            // child.
            container.transform.SetParent(viewport, false);
        }

        private static List<Toggle> Rarities(Transform parent)
        {
            var toggles = new List<Toggle>();
            // The six rarities in order, from Rarity1 to Rarity6, so the returned list keeps that
            // order.
            foreach (var rarity in new[] { ItemTags.Rarity1, ItemTags.Rarity2, ItemTags.Rarity3, ItemTags.Rarity4, ItemTags.Rarity5, ItemTags.Rarity6 })
            {
                // Each toggle's object is named after its rarity's ToString and parented to the
                // given transform.
                var toggle = ShopScene.Child(parent, rarity.ToString()).AddComponent<Toggle>();
                SceneBuilder.Set(toggle.gameObject.AddComponent<ItemTagImplementation>(), "itemTag", rarity);
                toggles.Add(toggle);
            }
            return toggles;
        }

        /// <summary>An item (077's pooled item view) as a view's part, or a prefab's without a parent.</summary>
        private static GameObject Item(string name, Transform parent) =>
            (parent == null ? ViewBuilder.Prefab<Item>(name) : ViewBuilder.Build<Item>(name, parent)).gameObject;
    }
}

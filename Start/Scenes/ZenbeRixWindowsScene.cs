/*
 * Builds the rating, skills and popup window prefabs through ServicesScene.Window, then hangs a
 * pet paperdoll under every PaperdollBindings found among ServicesScene.UiPrefabs. Most steps
 * follow one pattern: a placeholder child is found by name and destroyed with DestroyImmediate, a
 * newly built object is set into the same serialized field with SceneBuilder.Set, and clone
 * sources are parked under an inactive "Templates" child. Components that need the registry get it
 * through the Converged field pair, and Build only reads UiPrefabs, so the paperdoll prefabs have
 * to be in that list before it runs.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.Paperdoll;
using Prividex.Code.Modules.UI.SimpleHint;
using VelroLix.SkillTree;
using ZenbeRix.Pet.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZenbeRix.Common.Scripts;
using ZenbeRix.MoneyItem.Scripts;
using ZenbeRix.Popups.Drop;
using ZenbeRix.Popups.HTML.Scripts;
using ZenbeRix.Popups.Lottery.Scripts;
using ZenbeRix.Rating.Scripts;
using ZenbeRix.Skills.Scripts;

namespace Start.Scenes
{
    /// <summary>
    /// Part 004's windows among the UI manager's prefabs: the ratings, the skills, and the chat's popups (HTML, lottery, drop) with
    /// their starter, which shows the popup messages the chat's messages bring; and the pet's paperdoll in the pet part
    /// of the paperdolls the items scene built (built before this one).
    /// </summary>
    internal static class ZenbeRixWindowsScene
    {
        /// <summary>
        /// An expression-bodied property, so each use makes a new pair that reads Boot.Registry at
        /// that moment rather than caching it when the type loads.
        /// </summary>
        private static (string, object) Converged => ("convergenceScriptableObject", Boot.Registry);

        public static void Build()
        {
            Rating();
            Skills();
            Popups();
            // ToList takes a snapshot of the found bindings before PetPaperdoll starts building
            // objects under them; passing true includes paperdolls on inactive children.
            foreach (var paperdoll in ServicesScene.UiPrefabs.SelectMany(ui => ui.GetComponentsInChildren<PaperdollBindings>(true)).ToList())
                PetPaperdoll(paperdoll);
        }

        /// <summary>
        /// The skills window: the school's spells as a tree (two branches of two rows, their links) or a list, the base
        /// spell, and the grid of the spells chosen for battle (cells cloned from one kept under an inactive holder).
        /// </summary>
        private static void Skills()
        {
            var window = ServicesScene.Window<SkillsTreeMainCompound>("SkillTree", Uis.SpellTree, Converged);
            var templates = ViewBuilder.Child<RectTransform>(window.transform, "Templates");
            templates.gameObject.SetActive(false);
            // Each sprite comes from a blank 1x1 texture named after its role, so Named("locked")
            // yields a sprite whose texture is called "locked".
            Sprite Named(string name) => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
            // Suffixes the three directions onto the name, so Pack("active") gives textures named
            // activeDownLeft, activeDownRight and activeDown.
            TransitionSpritesPack Pack(string name) => new TransitionSpritesPack { DownLeft = Named(name + "DownLeft"), DownRight = Named(name + "DownRight"), Down = Named(name + "Down") };

            SkillsTreeAvailableSpellItem Spell(string name, Transform parent)
            {
                // Gets the four state sprites at creation; Converged supplies the registry to the
                // item.
                var spell = ViewBuilder.Build<SkillsTreeAvailableSpellItem>(name, parent, Converged, ("_levelActiveSprite", Named("levelActive")),
                    ("_levelInactiveSprite", Named("levelInactive")), ("_activeUpperSprite", Named("active")), ("_inactiveUpperSprite", Named("inactive")));
                ViewBuilder.Ui(spell.gameObject);
                // Relies on Build having made an _icon child, because Find returning null would
                // make .gameObject throw here.
                var icon = spell.transform.Find("_icon").gameObject;
                icon.AddComponent<LayoutElement>();
                icon.AddComponent<CanvasGroup>();
                // Range(1, 3) yields 1, 2 and 3, so the children are level1 to level3, and each
                // one gets an Image in that order.
                SceneBuilder.Set(spell, "_levels", Enumerable.Range(1, 3).Select(i => ViewBuilder.Child<RectTransform>(spell.transform, "level" + i).gameObject.AddComponent<Image>()).ToList());
                return spell;
            }
            var available = window.transform.Find("availableSpells").GetComponent<SkillsTreeAvailableSpellsCompound>();
            ViewBuilder.Ui(available.gameObject);
            SceneBuilder.Set(available, "convergenceScriptableObject", Boot.Registry);
            var tree = available.transform.Find("_treeGroup");
            // Two branches of two rows give four spells named spell1_1, spell1_2, spell2_1 and
            // spell2_2, all parented to _treeGroup.
            SceneBuilder.Set(available, "_spellBranchs", Enumerable.Range(1, 2).Select(branch => new Branch
                { Spells = Enumerable.Range(1, 2).Select(row => Spell($"spell{branch}_{row}", tree)).ToList() }).ToList());
            // One link per branch: link1/image and link2/image each get an Image, forming a
            // single-entry list per Transition.
            SceneBuilder.Set(available, "_spellTransitions", Enumerable.Range(1, 2).Select(branch => new Transition
                { Transitions = new List<Image> { ViewBuilder.Child<RectTransform>(ViewBuilder.Child<RectTransform>(tree, $"link{branch}"), "image").gameObject.AddComponent<Image>() } }).ToList());
            SceneBuilder.Set(available, "_activatedCommonTreeTransition", Pack("active"));
            SceneBuilder.Set(available, "_activatedElementTreeTransition", Pack("element"));
            SceneBuilder.Set(available, "_deactivatedTransition", Pack("inactive"));
            // DestroyImmediate removes the placeholder at once, whereas Destroy would wait until
            // the end of the frame, so the replacement built next never sits beside a stale copy.
            Object.DestroyImmediate(available.transform.Find("_listItem").gameObject);
            var listed = ViewBuilder.Build<SkillTreeAvailableListedSpellItem>("listItem", templates);
            // The listed template's own Spell child is swapped for a fully built one, so cloned
            // list rows carry working spell items.
            Object.DestroyImmediate(listed.Spell.gameObject);
            SceneBuilder.Set(listed, "_spell", Spell("_spell", listed.transform));
            SceneBuilder.Set(available, "_listItem", listed);
            // The base spell is rebuilt directly under the available-spells object and takes over
            // the placeholder's field.
            Object.DestroyImmediate(available.transform.Find("_baseSpell").gameObject);
            SceneBuilder.Set(available, "_baseSpell", Spell("_baseSpell", available.transform));
            SceneBuilder.Set(available, "_windowRect", window.GetComponent<RectTransform>());

            var selected = window.transform.Find("selectedSpells").GetComponent<SkillTreeSelectedSpellsCompound>();
            var content = ViewBuilder.Ui(selected.transform.Find("_content").gameObject);
            // The separate _grid placeholder is dropped, and the GridLayoutGroup goes onto
            // _content itself, so the cells are laid out where they are parented.
            Object.DestroyImmediate(selected.transform.Find("_grid").gameObject);
            SceneBuilder.Set(selected, "_grid", content.gameObject.AddComponent<GridLayoutGroup>());
            SceneBuilder.Set(selected, "_content", content);
            Object.DestroyImmediate(selected.transform.Find("_item").gameObject);
            // The cell template lives under the inactive holder and carries its main, locked and
            // add-new sprites.
            var cell = ViewBuilder.Build<SkillTreeSelectedSpellItem>("cell", templates, Converged, ("_mainSprite", Named("main")),
                ("_lockedSprite", Named("locked")), ("_addNewSprite", Named("addNew")));
            ViewBuilder.Ui(cell.gameObject);
            cell.transform.Find("_icon").gameObject.AddComponent<LayoutElement>();
            SceneBuilder.Set(selected, "_item", cell);
            SceneBuilder.Set(selected, "_windowRect", window.GetComponent<RectTransform>());
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(window.transform, "close"));
        }

        /// <summary>
        /// The paperdoll's pet tab (shown while an item on the player gives a pet) shows its pet part, the character tab
        /// (active at first) the character's; the pet's paperdoll sits in the pet part: its worn items' slots, satiety and
        /// energy bars, info rows and abilities (cloned from rows kept under an inactive holder), its food.
        /// </summary>
        private static void PetPaperdoll(PaperdollBindings paperdoll)
        {
            SceneBuilder.Set(paperdoll.GetComponent<PaperdollCompound>(), "petFunctionalityAvailable", true);
            // The character tab starts active, and the pet part is hidden here, so the paperdoll
            // opens on the character part.
            SceneBuilder.Set(paperdoll.CharacterTab, "isActive", true);
            // Each tab is linked to the root it shows, so switching tabs toggles the matching
            // part.
            paperdoll.CharacterTab.LinkActivity(paperdoll.CharacterPartRoot);
            paperdoll.PetTab.LinkActivity(paperdoll.PetPartRoot);
            paperdoll.PetPartRoot.SetActive(false);

            var pet = ViewBuilder.Build<PetPaperdollBindings>("PetPaperdoll", paperdoll.PetPartRoot.transform);
            ViewBuilder.Ui(pet.gameObject);
            ViewBuilder.Ui(pet.Content);
            // Every slot, both progress groups and both icons are marked as UI and given a
            // SimpleHintInvoker. EnergyPogressGroup is the member's own spelling.
            foreach (var hinted in new[] { pet.HelmetSlot, pet.LeashSlot, pet.ArmorSlot, pet.TailSlot, pet.PawsSlot, pet.ClawsSlot,
                         pet.FoodProgressGroup, pet.EnergyPogressGroup, pet.FoodIcon.gameObject, pet.EnergyIcon.gameObject })
            {
                ViewBuilder.Ui(hinted);
                hinted.AddComponent<SimpleHintInvoker>();
            }
            ViewBuilder.Ui(pet.FoodProgressBar.gameObject);
            ViewBuilder.Ui(pet.EnergyPogressBar.gameObject);
            var templates = ViewBuilder.Child<RectTransform>(pet.transform, "Templates");
            templates.gameObject.SetActive(false);
            // The info and ability row templates are built under the inactive holder, and the
            // bindings' own rows are destroyed and replaced by them.
            var info = ViewBuilder.Build<PetInfoItemCompound>("infoListItem", templates);
            info.gameObject.AddComponent<Image>();
            var ability = ViewBuilder.Build<Skill>("abilitiesListItem", templates, Converged);
            ability.gameObject.AddComponent<PetAbilityCompound>();
            Object.DestroyImmediate(pet.InfoListItem);
            Object.DestroyImmediate(pet.AbilitiesListItem);
            SceneBuilder.Set(pet, "infoListItem", info.gameObject);
            SceneBuilder.Set(pet, "abilitiesListItem", ability.gameObject);
            // The data provider and the compound are added last, after all the fields they point
            // at have been filled in.
            SceneBuilder.Set(pet.gameObject.AddComponent<PetPaperdollDataProvider>(), "convergenceScriptableObject", Boot.Registry);
            var compound = pet.gameObject.AddComponent<PetPaperdollCompound>();
            SceneBuilder.Set(compound, "convergenceScriptableObject", Boot.Registry);
            // The compound registers itself in the registry, unlike the data provider, which only
            // gets the registry reference.
            SceneBuilder.Set(compound, "registerInConvergence", true);
        }

        /// <summary>
        /// The popups, each closed by its own logic (through the starter, which then shows the next); their action buttons
        /// are cloned from a button prefab, the lottery's and the drop's items are the items' component.
        /// </summary>
        private static void Popups()
        {
            // The starter receives the chat's Logs channel messages as its source of popup
            // messages and registers itself in the registry.
            SceneBuilder.Add<HTMLPopupStarter>("HTMLPopupStarter", Converged, ("registerInConvergence", true), ("messages", Boot.ChatValues.Messages(VelroLix.Chat.ChatChannel.Logs)));
            // A single button prefab is shared as the buttonItem of both the HTML popup and the
            // drop popup.
            var button = ViewBuilder.Prefab<HTMLPopupButtonCompound>("PopupButton");
            ViewBuilder.Ui(button.gameObject);

            var html = Popup<HTMLPopupCompound>("HTMLPopup", Uis.HTMLPopup, ("buttonItem", button.gameObject));
            ViewBuilder.Ui(html.transform.Find("htmlGameObject").gameObject);

            var lottery = Popup<LotteryPopupCompound>("LotteryPopup", Uis.LotteryPopup);
            ViewBuilder.Ui(lottery.transform.Find("commonContainer").gameObject);
            // The GettedItem placeholder is replaced by an Item component object under the popup.
            Object.DestroyImmediate(lottery.transform.Find("GettedItem").gameObject);
            SceneBuilder.Set(lottery, "GettedItem", Item("GettedItem", lottery.transform).gameObject);
            // Three extra items, Item1 to Item3, start inactive.
            SceneBuilder.Set(lottery, "Items", Enumerable.Range(1, 3).Select(i =>
            {
                var item = Item("Item" + i, lottery.transform).gameObject;
                item.SetActive(false);
                return item;
            }).ToList());

            // Range(0, CrystalLittle + 1) gives one sprite for each MoneyType value from 0 up to
            // CrystalLittle, each named after its enum name; were CrystalLittle 3, it would give
            // four sprites.
            var money = ViewBuilder.Prefab<MoneyItemCompound>("PopupMoneyItem", Converged,
                ("sprites", Enumerable.Range(0, (int)MoneyType.CrystalLittle + 1)
                    .Select(i => Sprite.Create(new Texture2D(1, 1) { name = ((MoneyType)i).ToString() }, new Rect(0, 0, 1, 1), Vector2.zero)).ToList()));
            var drop = Popup<DropPopupWindowCompound>("DropPopup", Uis.DropPopup, ("buttonItem", button.gameObject), ("moneyItem", money.gameObject));
            // Both item groups start hidden.
            foreach (var group in new[] { "addItemGroup", "delItemGroup" }) drop.transform.Find(group).gameObject.SetActive(false);
        }

        private static T Popup<T>(string name, Uis ui, params (string field, object value)[] fields) where T : Component
        {
            // Converged is added after the caller's fields, so with no fields given the popup
            // still gets the registry.
            var popup = ServicesScene.Window<T>(name, ui, fields.Append(Converged).ToArray());
            var config = popup.GetComponent<ViewUiConfig>();
            // Popups go on the overlay layer and set customCloseLogic, so closing runs through
            // their own logic instead of the default.
            SceneBuilder.Set(config, "layer", UiLayers.Overlay);
            SceneBuilder.Set(config, "customCloseLogic", true);
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(popup.transform, "close"));
            return popup;
        }

        /// <summary>An object holding the items' component, which shows the model set on it.</summary>
        private static Item Item(string name, Transform parent)
        {
            var item = ViewBuilder.Build<Item>(name, parent);
            ViewBuilder.Ui(item.gameObject);
            return item;
        }

        /// <summary>
        /// The ratings: category, period and type tabs, the description with its times, the rows (cloned from a row kept
        /// with the tab templates, under an inactive holder) and the player's own row.
        /// </summary>
        private static void Rating()
        {
            var window = ServicesScene.Window<RatingBindings>("Rating", Uis.Rating);
            var templates = ViewBuilder.Child<RectTransform>(window.transform, "Templates");
            templates.gameObject.SetActive(false);
            // All six children are marked as UI; if any name is missing, Find returns null and the
            // loop throws.
            foreach (var name in new[] { "commonContainer", "categoryTabGroup", "typeTabGroup", "ratingDescriptionGroup", "ratingContent", "ratingScrollView" })
                ViewBuilder.Ui(window.transform.Find(name).gameObject);
            window.CategoryTabGroup.gameObject.AddComponent<MyHorizontalLayoutGroup>();
            window.TypeTabGroup.gameObject.AddComponent<MyVerticalLayoutGroup>();
            window.TypeTabGroup.gameObject.AddComponent<ContentSizeFitter>();
            window.RatingDescriptionGroup.AddComponent<MyVerticalLayoutGroup>();
            window.RatingDescriptionGroup.AddComponent<LayoutElement>();
            // The scroll view's vertical scrollbar is built on a new "scrollbar" child and
            // assigned directly.
            window.RatingScrollView.verticalScrollbar = ViewBuilder.Child<RectTransform>(window.RatingScrollView.transform, "scrollbar").gameObject.AddComponent<Scrollbar>();

            // The category and type tab templates move under the inactive holder; passing false
            // keeps their local layout values instead of world position.
            window.CategoryTab.transform.SetParent(templates, false);
            window.CategoryTab.gameObject.AddComponent<RatingCategoryTabCompound>();
            SceneBuilder.Set(window.CategoryTab.GetComponent<RatingCategoryTabCompound>(), "label", ViewBuilder.Child<RectTransform>(window.CategoryTab.transform, "label").gameObject.AddComponent<TMPro.TextMeshProUGUI>());
            window.TypeTab.transform.SetParent(templates, false);
            window.TypeTab.gameObject.AddComponent<RatingTypeTabCompound>();
            SceneBuilder.Set(window.TypeTab.GetComponent<RatingTypeTabCompound>(), "label", ViewBuilder.Child<RectTransform>(window.TypeTab.transform, "label").gameObject.AddComponent<TMPro.TextMeshProUGUI>());
            // Both period tabs join PeriodTabGroup, with the current period active and the last
            // period inactive.
            foreach (var (tab, active) in new[] { (window.CurrentPeriodTab, true), (window.LastPeriodTab, false) })
            {
                SceneBuilder.Set(tab, "tabGroup", window.PeriodTabGroup);
                SceneBuilder.Set(tab, "isActive", active);
            }

            // Two race icons, race1 and race2, are shared by every row built below.
            var sprites = Enumerable.Range(1, 2).Select(race => Sprite.Create(new Texture2D(1, 1) { name = "race" + race }, new Rect(0, 0, 1, 1), Vector2.zero)).ToList();
            RatingItemCompound Row(string name, Transform parent)
            {
                var row = ViewBuilder.Build<RatingItemCompound>(name, parent, Converged, ("raceIcons", sprites));
                ViewBuilder.Ui(row.gameObject);
                row.gameObject.AddComponent<Image>();
                return row;
            }
            // The row template goes under the inactive holder, while the player's row sits
            // directly on the window so it stays visible.
            var item = Row("ratingItem", templates);
            var player = Row("playerRatingItem", window.transform);
            Object.DestroyImmediate(window.RatingItem);
            Object.DestroyImmediate(window.PlayerRatingItem);
            SceneBuilder.Set(window, "ratingItem", item.gameObject);
            SceneBuilder.Set(window, "playerRatingItem", player.gameObject);

            // The data provider and the main compound are added after the layout is complete, and
            // both get the registry.
            SceneBuilder.Set(window.gameObject.AddComponent<RatingMainDataProvider>(), "convergenceScriptableObject", Boot.Registry);
            SceneBuilder.Set(window.gameObject.AddComponent<RatingMainCompound>(), "convergenceScriptableObject", Boot.Registry);
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(window.transform, "close"));
        }
    }
}

/*
 * Builds the character info windows in code. Build registers the player info provider and the
 * launch controller, then builds one window per launcher source plus the account purchase dialog.
 * Window creates the instance compound and fills its right group through Profile. Profile in turn
 * runs Specs, Medals, Main, About and AccountBuy, and Window ends with a pass that fills any
 * still-empty registry fields. Most helpers share one pattern: the built object has a plain child
 * named after a field, and Replace destroys that child and sets a prepared object in its place.
 * Child and Rects supply the UI transforms a prefab would have.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.MainModule;
using Prividex.Code.Modules.UI.CharacterInfo;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.SimpleHint;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VelroLix.CharacterInfo;
using VelroLix.CharacterInfo.About;
using VelroLix.CharacterInfo.Main;
using VelroLix.CharacterInfo.Specs;
using VelroLix.Common.UI.OptimizedList;
using VelroLix.UserInfo.AccountBuy;
using VelroLix.Values.Simple;
using VelroLix.Values.Simple.Prividex;

namespace Start.Scenes
{
    /// <summary>
    /// The character info (024 and 007's profile): the launcher (the HUD's player info button, a player's chat context
    /// menu, the info buttons of other windows), the provider of any player's data, and the window, in its plainest form:
    /// the player's side (its close button) and the profile (main, about and specs tabs, the paid-account offer within the
    /// main tab, the medals tab), with the account purchase dialog.
    /// </summary>
    internal static partial class CharacterInfoScene
    {
        /// <summary>
        /// Convergence passes only the registry. Converged also asks the part to register itself.
        /// </summary>
        private static (string, object) Convergence => ("convergenceScriptableObject", Boot.Registry);

        /// <summary>
        /// A new array is created on every read, so concatenating onto it or reading it in several
        /// places never changes a shared array.
        /// </summary>
        private static (string, object)[] Converged => new (string, object)[] { Convergence, ("registerInConvergence", true) };

        /// <summary>
        /// Both the provider and the launcher must exist before the windows, which rely on them
        /// through the registry.
        /// </summary>
        public static void Build()
        {
            // The provider takes the registry under the field name "convergence".
            SceneBuilder.Add<ArbitraryPlayerInfoProvider>("ArbitraryPlayerInfoProvider", ("convergence", Boot.Registry));
            // The launcher gets the Converged values plus the chat's context menu actions and a
            // new reactive value asset for chat player info button clicks.
            SceneBuilder.Add<CharacterInfoLaunchController>("CharacterInfo", Converged.Concat(new (string, object)[] {
                ("chatContextMenuActions", Boot.ChatValues.MenuActions), ("chatPlayerInfoButtonClicks", SceneBuilder.Asset<IntReactiveStatelessValue>()) }).ToArray());
            // Two identical windows are built, one per launcher source, each named after its Uis
            // value.
            foreach (var ui in new[] { Uis.CharacterInfoFromTopPanelButton, Uis.CharacterInfoFromIButton })
                ClansScene.Window(Window(ui.ToString()), ui, UiLayers.Regular);
            // The purchase dialog goes on the overlay layer, above the regular windows.
            ClansScene.Window(BuyAccountDialog(), Uis.BuyAccountDialog, UiLayers.Overlay);
        }

        /// <summary>The window: the player's side, whose button shows the profile beside it, and the profile.</summary>
        private static CharacterInfoInstanceCompound Window(string name)
        {
            // The left close button sits on the player's side. The right group gets its own
            // "close" child, so both halves close the window.
            var window = ViewBuilder.Prefab<CharacterInfoInstanceCompound>(name, Converged);
            ViewBuilder.CloseButton(SceneBuilder.Get<GameObject>(window, "leftCloseButton").transform);
            var right = SceneBuilder.Get<GameObject>(window, "rightGroup").transform;
            ViewBuilder.CloseButton(Child<RectTransform>(right, "close"));
            // Profile runs before the field pass below, so that pass also reaches every part
            // Profile creates.
            Profile(right);
            // The registry for every part: the converged ones' asset, the others' connector value (the chat's).
            foreach (var part in window.GetComponentsInChildren<MonoBehaviour>(true))
                for (var type = part.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                    foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        if (field.GetValue(part) == null && (field.Name == "convergenceScriptableObject" || field.FieldType == typeof(ConvergenceConnectorValue)))
                            field.SetValue(part, field.Name == "convergenceScriptableObject" ? Boot.Registry : Boot.ChatValues.Convergence);
            // Rects is applied last, so every object added by the helpers gets a RectTransform.
            return Rects(window);
        }

        /// <summary>The profile: its tabs and their contents, filled by CharacterInfoController.</summary>
        private static void Profile(Transform parent)
        {
            // The controller's sub-controllers come from the built object's fields. Specs is the
            // only one built here as a separate child.
            var profile = ViewBuilder.Build<CharacterInfoController>("profile", parent, Converged);
            var main = SceneBuilder.Get<MainController>(profile, "_mainController");
            var about = SceneBuilder.Get<AboutController>(profile, "_aboutController");
            var medals = SceneBuilder.Get<VelroLix.Rewards.RewardsController>(profile, "_rewardsController");
            var specs = ViewBuilder.Build<SpecsController>("_specsController", profile.transform, Convergence);
            Specs(specs);
            var tabs = Child<RectTransform>(profile.transform, "tabs");
            var group = tabs.gameObject.AddComponent<TabGroup>();
            // This stays null until the loop meets the specs content, and the view built below
            // needs that tab as its specs button.
            var specsTab = default(Tab);
            foreach (var (content, active) in new (Component, bool)[] { (main, true), (about, false), (specs, false) })
            {
                // The tab name comes from the content name. For example, "_mainController" trims
                // to "mainController", then becomes "main", so the tab is "mainTab".
                var tab = ViewBuilder.Build<Tab>(content.name.Trim('_').Replace("Controller", "") + "Tab", tabs, ("tabGroup", group), ("isActive", active),
                    ("linkActivityWithThese", new List<GameObject> { content.gameObject }));
                // Only the main tab and its content start active. About and specs start hidden.
                content.gameObject.SetActive(active);
                if (content == specs) specsTab = tab;
            }
            // Medals runs after the loop because it looks up the "tabs" child created above to add
            // its own tab.
            Medals(profile, medals);
            // The plain "_view" child is replaced by a CharacterInfoView that is given the specs
            // tab button.
            Object.DestroyImmediate(profile.transform.Find("_view").gameObject);
            SceneBuilder.Set(profile, "_view", ViewBuilder.Build<CharacterInfoView>("_view", profile.transform, ("_specsButtonGO", specsTab.gameObject)));

            Main(main);
            About(about);
            var buy = SceneBuilder.Get<AccountBuyController>(profile, "_accountBuyController");
            // The purchase offer is placed inside the main tab's buy-account object, which Main
            // hides until the buy button is clicked.
            buy.transform.SetParent(SceneBuilder.Get<GameObject>(main, "_buyAccountGO").transform, false);
            AccountBuy(buy, main);
        }

        /// <summary>The main tab: the personal data (name and birthday, each shown or edited), professions, statistics, the
        /// player's rows (clan, location, region, status) and the account with its buy button, which shows the offer.</summary>
        private static void Main(MainController main)
        {
            var personal = SceneBuilder.Get<CharacterInfoPersonalDataController>(main, "_personalDataController");
            var name = SceneBuilder.Get<NameController>(personal, "_nameController");
            // Name uses "_viewViewGo" and "_editViewGo" as its holder fields, while birthday uses
            // "_viewGo" and "_editGo".
            Editable(name, SceneBuilder.Get<NameViewController>(name, "_viewController"), SceneBuilder.Get<NameEditController>(name, "_editController"),
                "_viewViewGo", "_editViewGo");
            // This is the same edit controller Editable just placed, read again to wire its OK and
            // Cancel buttons.
            var nameEdit = SceneBuilder.Get<NameEditController>(name, "_editController");
            Buttons(nameEdit, ("ok", nameEdit.OnOkClicked), ("cancel", nameEdit.OnCancelClicked));
            var birthday = SceneBuilder.Get<BirthdayController>(personal, "_birthdayController");
            var birthdayEdit = SceneBuilder.Get<BirthdayEditController>(birthday, "_editController");
            Editable(birthday, SceneBuilder.Get<BirthdayViewController>(birthday, "_viewController"), birthdayEdit, "_viewGo", "_editGo");
            Buttons(birthdayEdit, ("ok", birthdayEdit.OnOkClicked), ("cancel", birthdayEdit.OnCancelClicked));
            // Each dropdown reports its new index to the matching day, month or year handler.
            foreach (var (dropdown, changed) in new (string, UnityEngine.Events.UnityAction<int>)[] { ("_dayDropdown", birthdayEdit.OnDayChanged),
                         ("_monthDropdown", birthdayEdit.OnMonthChanged), ("_yearDropdown", birthdayEdit.OnYearChanged) })
                SceneBuilder.Get<TMP_Dropdown>(birthdayEdit, dropdown).onValueChanged.AddListener(changed);

            var professions = SceneBuilder.Get<CharacterInfoProfessionsCompound>(main, "_professionsController");
            // The six professions give twelve texts, in the order name then level for each
            // profession.
            SceneBuilder.Set(professions, "_allTexts", new[] { "alchemy", "smith", "sacredSpeller", "jewellery", "weaver", "constructor" }
                .SelectMany(p => new[] { SceneBuilder.Get<TextMeshProUGUI>(professions, $"_{p}Text"), SceneBuilder.Get<TextMeshProUGUI>(professions, $"_{p}LevelText") }).ToArray());
            SceneBuilder.Set(professions, "_allGos", Enumerable.Range(1, 3).Select(row => SceneBuilder.Get<RectTransform>(professions, $"_row{row}Rect").gameObject).ToArray());
            // With four texts per row, each row holds two professions. For example, index 5 (the
            // level of the third profession) gives 5 / 4 = 1, so it goes in the second row. The
            // twelve texts fill exactly the three rows.
            foreach (var (text, i) in SceneBuilder.Get<TextMeshProUGUI[]>(professions, "_allTexts").Select((t, i) => (t, i)))
                text.transform.SetParent(SceneBuilder.Get<GameObject[]>(professions, "_allGos")[i / 4].transform, false);
            // All profession rows start hidden.
            foreach (var row in SceneBuilder.Get<GameObject[]>(professions, "_allGos")) row.SetActive(false);

            var statistics = SceneBuilder.Get<CharacterInfoStatisticsCompound>(main, "_statisticsController");
            var stat = ViewBuilder.Prefab<StatisticsRowCompound>("stat", Convergence);
            stat.gameObject.AddComponent<Image>();
            // The auto-built row child is destroyed before the prepared prefab, with an Image and
            // rect transforms, takes its field.
            Object.DestroyImmediate(statistics.transform.Find("_statisticsRowPrefab").gameObject);
            SceneBuilder.Set(statistics, "_statisticsRowPrefab", Rects(stat).gameObject);

            var rows = SceneBuilder.Get<CharacterInfoPlayerInfoController>(main, "_playerInfoController");
            var clan = SceneBuilder.Get<InfoRowCompound>(rows, "_clanRow");
            // The clan row is made clickable, with the open-URL workaround on the same object.
            clan.gameObject.AddComponent<Button>().gameObject.AddComponent<Prividex.Code.Modules.OpenUrlWorkaround.OpenUrlButtonWorkaround>();
            // The cursor behaviour gets the chat's registry value, not Boot.Registry.
            SceneBuilder.Set(clan.gameObject.AddComponent<VelroLix.Common.ArmPointerMouseCursorBehaviour>(), "_convergence", Boot.ChatValues.Convergence);
            // The captions are fixed English texts set on each row's caption field.
            foreach (var (row, caption) in new[] { ("_clanRow", "Clan:"), ("_locationRow", "Location:"), ("_regionRow", "Region:"), ("_statusRow", "Status:"),
                         ("_invisibilityRow", "Invisibility:"), ("_sentenceRow", "Sentence:") })
                SceneBuilder.Get<TextMeshProUGUI>(SceneBuilder.Get<InfoRowCompound>(rows, row), "_captionText").text = caption;

            var account = SceneBuilder.Get<CharacterInfoAccountController>(main, "_accountController");
            // The account's buy button opens the offer through the main controller, which shows
            // the object hidden on the next line.
            SceneBuilder.Get<GameObject>(account, "_buyAccountGo").AddComponent<Button>().onClick.AddListener(main.GoToBuyAccountView);
            SceneBuilder.Get<GameObject>(main, "_buyAccountGO").SetActive(false);
        }

        /// <summary>The about tab: the spouse, and the motto and the text, each shown or edited (OK saves the profile).</summary>
        private static void About(AboutController about)
        {
            // The motto and the about text are built the same way: the display parts go under the
            // view object and the input parts under the edit object.
            foreach (var field in new[] { "_mottoCompound", "_aboutCompound" })
            {
                var part = SceneBuilder.Get<PersonalDataControllerBase>(about, field);
                var view = SceneBuilder.Get<GameObject>(part, "_viewGo");
                var edit = SceneBuilder.Get<GameObject>(part, "_editGo");
                foreach (var shown in new[] { "_text", "_textRect" }) SceneBuilder.Get<Component>(part, shown).transform.SetParent(view.transform, false);
                foreach (var edited in new[] { "_inputField", "_inputFieldRect" }) SceneBuilder.Get<Component>(part, edited).transform.SetParent(edit.transform, false);
                EditButton(part);
                // The new "ok" child calls OnOkClicked on its part. The part takes no explicit
                // cancel button here.
                ViewBuilder.Call(Child<RectTransform>(edit.transform, "ok"), part, "OnOkClicked");
            }
            // The spouse, motto and about parts are moved under the tab's main object, in that
            // order.
            foreach (var part in new[] { "_marriedCompound", "_mottoCompound", "_aboutCompound" })
                SceneBuilder.Get<Component>(about, part).transform.SetParent(SceneBuilder.Get<GameObject>(about, "_mainGO").transform, false);
        }

        /// <summary>The specs tab: the battle characteristics and the reputations, each a list showing the rows in view.</summary>
        private static void Specs(SpecsController specs)
        {
            // Each list row prefab gets an Image and rect transforms before the list takes it.
            var battleRow = ViewBuilder.Prefab<BattleSpecRowCompound>("characteristic", Convergence);
            battleRow.gameObject.AddComponent<Image>();
            var battle = SceneBuilder.Get<BattleSpecsCompound>(specs, "_battleSpecsController");
            SceneBuilder.Set(battle, "convergenceScriptableObject", Boot.Registry);
            List(battle, battle.OnOptimizedListElementStateChange, Rects(battleRow).gameObject);
            // One header is built per BattleSpecColumn value. Clicking a header calls SetNewOrder
            // with that header, so each column can reorder the list.
            foreach (var column in System.Enum.GetValues(typeof(BattleSpecColumn)).Cast<BattleSpecColumn>())
            {
                var header = ViewBuilder.Build<BattleSpecColumnHolder>("order" + column, battle.transform, ("_column", column));
                ViewBuilder.Call(header, battle, "SetNewOrder", header);
            }
            var reputationRow = ViewBuilder.Prefab<ReputationSpecRowController>("reputation", Convergence);
            reputationRow.gameObject.AddComponent<Image>();
            var reputation = SceneBuilder.Get<ReputationSpecsCompound>(specs, "_reputationSpecsController");
            SceneBuilder.Set(reputation, "convergenceScriptableObject", Boot.Registry);
            List(reputation, reputation.OnOptimizedListElementStateChange, Rects(reputationRow).gameObject);
            // The specs main object starts hidden, then both lists are moved under it.
            SceneBuilder.Get<GameObject>(specs, "_mainGO").SetActive(false);
            foreach (var part in new Component[] { battle, reputation }) part.transform.SetParent(SceneBuilder.Get<GameObject>(specs, "_mainGO").transform, false);
        }

        /// <summary>A specs list: rows of 20 in a viewport of 400, reported to the compound as they come into view.</summary>
        private static void List(Component compound, UnityEngine.Events.UnityAction<OptimizedListElementState> onChange, GameObject row)
        {
            // The elements parent serves as both the list's parent and its container.
            var content = Rects(SceneBuilder.Get<RectTransform>(compound, "_elementsParent"));
            var viewport = Child<RectTransform>(compound.transform, "viewport");
            // With rows 400 wide and 20 high, the 400 by 400 viewport shows 20 rows at a time.
            viewport.sizeDelta = new Vector2(400, 400);
            var changes = new OptimizedListElementStateUnityEvent();
            changes.AddListener(onChange);
            var list = ViewBuilder.Build<OptimizedList>("_optimizedList", compound.transform, ("_layout", OptimizedListLayout.List), ("_elementWidth", 400f),
                ("_elementHeight", 20f), ("_parent", content), ("_container", content), ("_viewportRect", viewport),
                ("_scrollRect", compound.gameObject.AddComponent<ScrollRect>()), ("_onElementStateChangeUnityEvent", changes));
            // The auto-built list child is destroyed and replaced by the list just built with the
            // same name.
            Object.DestroyImmediate(compound.transform.Find("_optimizedList").gameObject);
            SceneBuilder.Set(compound, "_optimizedList", list);
            // The row prefab passed in replaces the plain item child.
            Object.DestroyImmediate(compound.transform.Find("_itemPrefab").gameObject);
            SceneBuilder.Set(compound, "_itemPrefab", row);
        }

        /// <summary>The paid-account offer: the player's current account, then a card per account with its prices (one is
        /// chosen, then bought) and its reset, and the way back to the main tab.</summary>
        private static void AccountBuy(AccountBuyController buy, MainController main)
        {
            var compound = SceneBuilder.Get<AccountBuyCompound>(buy, "_compound");
            // The new "back" child returns to the main tab through MainController.GoBack.
            Child<Button>(buy.transform, "back").onClick.AddListener(main.GoBack);
            var card = SceneBuilder.Get<AccountCompound>(compound, "_accountPrefab");
            // Both the card template and the current-account card get the registry and the same
            // card parts.
            foreach (var account in new[] { card, SceneBuilder.Get<AccountCompound>(compound, "_currentAccount") })
            {
                SceneBuilder.Set(account, "convergenceScriptableObject", Boot.Registry);
                Card(account);
            }
            // The template card sits hidden under the accounts root.
            card.transform.SetParent(SceneBuilder.Get<RectTransform>(compound, "_accountsRoot"), false);
            card.gameObject.SetActive(false);
            Rects(buy);
        }

        /// <summary>An account card: its feature rows and price rows (templates under their roots), the buy and reset buttons.</summary>
        private static void Card(AccountCompound card)
        {
            // The spec and cost rows are built as hidden templates under their roots, replacing
            // the plain prefab children. The cost row is given its card.
            card.gameObject.AddComponent<Image>();
            var spec = ViewBuilder.Build<AccountSpecRowCompound>("spec", SceneBuilder.Get<RectTransform>(card, "_specsRoot"), Convergence);
            spec.gameObject.SetActive(false);
            Replace(card, "_specPrefab", spec.gameObject);
            var cost = ViewBuilder.Build<AccountCostRowCompound>("cost", SceneBuilder.Get<RectTransform>(card, "_costsRoot"), Convergence, ("_account", card));
            cost.gameObject.SetActive(false);
            Replace(card, "_costPrefab", cost.gameObject);
            var buyButton = SceneBuilder.Get<GameObject>(card, "_buyButtonGo");
            // The buy button is moved among the price rows and starts non-interactable through its
            // CanvasGroup.
            buyButton.transform.SetParent(SceneBuilder.Get<RectTransform>(card, "_costsRoot"), false);
            buyButton.AddComponent<CanvasGroup>().interactable = false;
            buyButton.AddComponent<Button>().onClick.AddListener(card.OnBuyButtonClicked);
            SceneBuilder.Get<GameObject>(card, "_resetButtonGo").AddComponent<Button>().onClick.AddListener(card.OnResetButtonClicked);
        }

        /// <summary>The purchase dialog: the account, term and price, crystals or articules, buy and close.</summary>
        private static BuyAccountDialogWindowCompound BuyAccountDialog()
        {
            // The crystals toggle reports its value to the dialog. The new "buy" and "close"
            // children call the dialog's buy and close handlers.
            var dialog = ViewBuilder.Prefab<BuyAccountDialogWindowCompound>("BuyAccountDialog", Converged);
            SceneBuilder.Get<Toggle>(dialog, "_crysToggle").onValueChanged.AddListener(dialog.OnCrystalsToggle);
            Buttons(dialog, ("buy", dialog.OnBuyClicked), ("close", dialog.Close));
            return Rects(dialog);
        }

        /// <summary>A shown-or-edited field: the view and edit controllers under their objects, the edit button.</summary>
        private static void Editable(Component field, Component view, Component edit, string viewGo, string editGo)
        {
            // The view and edit controllers go under the holder objects whose field names are
            // passed in.
            view.transform.SetParent(SceneBuilder.Get<GameObject>(field, viewGo).transform, false);
            edit.transform.SetParent(SceneBuilder.Get<GameObject>(field, editGo).transform, false);
            EditButton(field);
        }

        /// <summary>The field's edit button: it shows the field edited.</summary>
        private static void EditButton(Component field) => ViewBuilder.Call(SceneBuilder.Get<GameObject>(field, "_editButton").transform, field, "SetEdited", true);

        /// <summary>
        /// For each (name, click) pair, a new child with that name gets a Button whose click calls
        /// the action.
        /// </summary>
        private static void Buttons(Component on, params (string name, UnityEngine.Events.UnityAction click)[] buttons)
        {
            foreach (var (name, click) in buttons) Child<Button>(on.transform, name).onClick.AddListener(click);
        }

        /// <summary>Puts the object in a view's field in place of the plain child built for it.</summary>
        private static void Replace(Component view, string field, object value)
        {
            // The field name must match a child of the view exactly. The child is destroyed at
            // once so the field can take the prepared value.
            Object.DestroyImmediate(view.transform.Find(field).gameObject);
            SceneBuilder.Set(view, field, value);
        }

        /// <summary>
        /// The new object always has a RectTransform, so Child&lt;RectTransform&gt; returns that
        /// one. Any other T is added to the object.
        /// </summary>
        private static T Child<T>(Transform parent, string name) where T : Component
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child.GetComponent<T>() ?? child.AddComponent<T>();
        }

        /// <summary>Gives every object of the view a rect transform, as a UI prefab's objects have.</summary>
        private static T Rects<T>(T view) where T : Component
        {
            // Inactive children are included, so hidden templates also get rect transforms.
            foreach (var t in view.GetComponentsInChildren<Transform>(true))
                if (!t.GetComponent<RectTransform>()) t.gameObject.AddComponent<RectTransform>();
            return view;
        }
    }
}

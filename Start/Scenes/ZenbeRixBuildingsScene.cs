/*
 * Builds three building windows and one provider from code, all tied to the convergence registry.
 * Build runs Tavern, Slots and TownHall in that order and then adds the smithy's creation
 * provider. Each window follows one path: starters and data providers are added to the scene,
 * template prefabs get a RectTransform through Ui, those templates are handed to the window's
 * bindings, parts are grouped with the ShopScene helpers, and ClansScene.Window registers the
 * result. MoneyItem, Sprites and Instance supply the shared money view and the blank sprites.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.SimpleHint;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZenbeRix.Common.Scripts;
using ZenbeRix.Common.Scripts.DropDown;
using ZenbeRix.MoneyItem.Scripts;
using ZenbeRix.SlotAndBonuses.Scripts;
using ZenbeRix.Smithy.Creating.Scripts;
using ZenbeRix.Tavern.Scripts;
using ZenbeRix.TownHall.Scripts;
using ZenbeRix.TownHall.Scripts.TownHallCoffers;
using ZenbeRix.TownHall.Scripts.TownHallCoffers.TownHallCofferMoneyTab;
using ZenbeRix.TownHall.Scripts.TownHallRegistration;

namespace Start.Scenes
{
    /// <summary>
    /// The mandatory "ZenbeRixBuildings" scene: part 004's buildings. The tavern (its starter opens it on the Tavern state:
    /// the characters, a character's quest dialogs, a dialog's steps), the slots and daily bonuses (opened on SlotsGame:
    /// the machine, the winning combinations, the daily bonus), the town hall (opened on Town: the coffers' money tab;
    /// the registration's provider and the coffers' extra windows' starter beside it) and the smithy's item creation
    /// provider. Views in their plainest form: templates kept asleep under the prefabs' holder.
    /// </summary>
    internal static class ZenbeRixBuildingsScene
    {
        /// <summary>
        /// These are properties, not fields, so each use builds a new pair and reads Boot.Registry
        /// at that moment rather than once.
        /// </summary>
        private static (string, object) Converged => ("convergenceScriptableObject", Boot.Registry);
        private static (string, object) Registered => ("registerInConvergence", true);

        public static void Build()
        {
            Tavern();
            Slots();
            TownHall();
            // The smithy has no window here; only its data provider is added, registered like the
            // tavern's.
            SceneBuilder.Add<CreatingDataProvider>("SmithyCreating", Converged, Registered);
        }

        /// <summary>The tavern: its starter and data provider, and the window with its three screens.</summary>
        private static void Tavern()
        {
            // The starter and the provider both get Registered. The slots' and town hall's
            // starters below get only Converged.
            SceneBuilder.Add<TavernStarter>("TavernStarter", Converged, Registered);
            SceneBuilder.Add<TavernDataProvider>("TavernDataProvider", Converged, Registered);

            var npcItem = Ui(ViewBuilder.Prefab<TavernNpcItemCompound>("NpcItem", Converged));
            // The bindings get three quest icons, named quest1, quest2 and quest3, each on a 1 by
            // 1 texture.
            ViewBuilder.Add<TavernNpcItemBindings>(npcItem, ("questIcons", Sprites("quest", 3)));
            // The bindings are read back after ViewBuilder.Add so that their parts can be grouped.
            var row = npcItem.GetComponent<TavernNpcItemBindings>();
            ShopScene.Under(row.NpcIconBg.gameObject, row.NpcIcon);
            ShopScene.Under(row.TalkButton.gameObject, row.TalkButtonText);
            var npcList = Ui(ViewBuilder.Prefab<TavernNpcListCompound>("NpcList", Converged));
            // The NPC list is given the NPC item's object as its row template.
            ViewBuilder.Add<TavernNpcListBindings>(npcList, ("npcItem", npcItem.gameObject));

            var dialogItem = Ui(ViewBuilder.Prefab<TavernDialogItemBindings>("DialogItem"));
            dialogItem.gameObject.AddComponent<Button>();
            var dialogList = Ui(ViewBuilder.Prefab<TavernDialogListCompound>("DialogList", Converged));
            // The dialog list is given the dialog item, which has a Button added, as its quest row
            // template.
            ViewBuilder.Add<TavernDialogListBindings>(dialogList, ("questItem", dialogItem.gameObject));
            var list = dialogList.GetComponent<TavernDialogListBindings>();
            Ui(list.Main);
            ShopScene.Under(list.BackButton.gameObject, list.BackButtonText);
            // The dialog list's back button starts hidden.
            list.BackButton.gameObject.SetActive(false);

            var answer = Ui(ViewBuilder.Prefab<Button>("Answer"));
            ShopScene.Text(answer.transform, "text", "");
            // The answer button becomes the dialog's template for each answer.
            var dialog = Ui(ViewBuilder.Prefab<TavernDialogCompound>("Dialog", Converged, ("answerItem", answer)));
            ShopScene.Under(SceneBuilder.Get<Button>(dialog, "backButton").gameObject, SceneBuilder.Get<TextMeshProUGUI>(dialog, "backButtonText"));

            // The main window holds the three screens' objects: the NPC list, the dialog list and
            // the dialog.
            var window = Ui(ViewBuilder.Prefab<TavernMainWindowCompound>("Tavern", Converged,
                ("npcListWindow", npcList.gameObject), ("dialogListWindow", dialogList.gameObject), ("dialogWindow", dialog.gameObject)));
            ViewBuilder.CloseButton(ShopScene.Child(window.transform, "close").transform);
            ClansScene.Window(window, Uis.TavernMainWindow, UiLayers.Regular, persistent: true);
            // This runs after ClansScene.Window; the window's ViewUiConfig is then looked up on
            // its object and customCloseLogic is turned on.
            SceneBuilder.Set(window.GetComponent<ViewUiConfig>(), "customCloseLogic", true);
        }

        /// <summary>The slots and daily bonuses: the starter and the window with its three tabs and their templates.</summary>
        private static void Slots()
        {
            SceneBuilder.Add<SlotsAndBonusesStarter>("SlotsAndBonusesStarter", Converged);

            // A single money item prefab is built here and copied through Instance into both the
            // combination row and the daily bonus row.
            var money = MoneyItem();
            // The roll button template gets a Button, a CanvasGroup and a SimpleHintInvoker on its
            // root.
            var button = Ui(ViewBuilder.Prefab<SlotRollButtonCompound>("RollButton", Converged));
            button.gameObject.AddComponent<Button>();
            button.gameObject.AddComponent<CanvasGroup>();
            button.gameObject.AddComponent<SimpleHintInvoker>();
            var spinImage = Ui(ViewBuilder.Prefab<Image>("SpinImage"));
            // Three chip images are created, named chip1 to chip3, each on an object given a
            // RectTransform. They are then parented under the combination row.
            var combo = Ui(ViewBuilder.Prefab<SlotCombinationItemCompound>("Combo", Converged,
                ("chips", Enumerable.Range(1, 3).Select(i => Ui(new GameObject("chip" + i)).AddComponent<Image>()).ToList())));
            foreach (var chip in SceneBuilder.Get<List<Image>>(combo, "chips")) chip.transform.SetParent(combo.transform, false);
            var jackpot = SceneBuilder.Get<GameObject>(combo, "jackpotGroup");
            jackpot.AddComponent<SimpleHintInvoker>();
            ShopScene.Under(jackpot, SceneBuilder.Get<TextMeshProUGUI>(combo, "jackpotLabel"));
            // The jackpot group gets a hint invoker and its label, and it starts hidden.
            jackpot.SetActive(false);
            // The combination row's moneyItem is replaced by a copy of the shared money item, and
            // that copy starts hidden.
            ShopScene.Replace(combo, "moneyItem", Instance(money, combo.transform));
            SceneBuilder.Get<GameObject>(combo, "moneyItem").SetActive(false);
            // The day row gets three background sprites (day1 to day3) and five prize sprites
            // (prize1 to prize5).
            var day = Ui(ViewBuilder.Prefab<SlotDailyBonusItemCompound>("Day", Converged, ("bgSprites", Sprites("day", 3)), ("prizeSprites", Sprites("prize", 5))));
            ShopScene.Replace(day, "moneyItem", Instance(money, day.transform));
            // The row's own value text is destroyed first. Then moneyItemValueText is pointed at
            // the copied money item's valueLabel, so that copy has to exist before this line.
            Object.DestroyImmediate(SceneBuilder.Get<TextMeshProUGUI>(day, "moneyItemValueText").gameObject);
            SceneBuilder.Set(day, "moneyItemValueText", SceneBuilder.Get<TextMeshProUGUI>(SceneBuilder.Get<GameObject>(day, "moneyItem").GetComponent<MoneyItemCompound>(), "valueLabel"));
            // A money prize shows its picture and amount together.
            ShopScene.Under(SceneBuilder.Get<GameObject>(day, "noItemGroup"), SceneBuilder.Get<Image>(day, "prizeImg"), SceneBuilder.Get<GameObject>(day, "moneyItem").transform);
            // The no-item group, which now holds the prize picture and the money copy, starts
            // hidden.
            SceneBuilder.Get<GameObject>(day, "noItemGroup").SetActive(false);

            var window = Ui(ViewBuilder.Prefab<SlotsAndBonusesCompound>("SlotsAndBonuses", Converged));
            ViewBuilder.Add<SlotsAndBonusesDataProvider>(window, Converged);
            // The slots window's bindings receive four templates: the roll button, the combination
            // row, the day row and the spin image.
            ViewBuilder.Add<SlotsAndBonusesBindings>(window, ("buttonItem", button.gameObject), ("comboItem", combo.gameObject),
                ("bonusItem", day.gameObject), ("spinImage", spinImage.gameObject));
            var bindings = window.GetComponent<SlotsAndBonusesBindings>();
            Ui(bindings.CommonContainer);
            foreach (var spin in new[] { bindings.Spin1Content, bindings.Spin2Content, bindings.Spin3Content })
                Ui(spin).AddComponent<MyVerticalLayoutGroup>();
            // The last jackpot winner's nick is made clickable with a Button.
            bindings.LastJackpotWinnerNick.gameObject.AddComponent<Button>();
            ShopScene.Under(bindings.LastJackpotGroup, bindings.LastJackpotLabel, bindings.LastJackpotValue, bindings.LastJackpotWinnerLabel,
                bindings.LastJackpotWinnerNick, bindings.LastJackpotWinnerDate);
            // The three content objects are slot, combo and bonus, in that order. Their indexes
            // match the tabs array below.
            var contents = new[] { "slot", "combo", "bonus" }.Select(name => ShopScene.Child(bindings.CommonContainer.transform, name)).ToArray();
            ShopScene.Under(contents[0], bindings.JackpotValue.transform, bindings.LastJackpotGroup.transform, bindings.FreeSpinsLabel,
                bindings.DescriptionTextLabel, bindings.ButtonsGroup.transform, bindings.Spin1Content.transform, bindings.Spin2Content.transform, bindings.Spin3Content.transform);
            ShopScene.Under(contents[1], bindings.ComboDescriptionText, bindings.ComboContent.transform);
            ShopScene.Under(contents[2], bindings.BonusTitleText, bindings.BonusDescription1Text, bindings.BonusDescription2Text, bindings.BonusContent.transform);
            var tabs = new[] { bindings.SlotTab, bindings.ComboTab, bindings.DailyBonusTab };
            // Each tab's own tab group object is destroyed, and the tab is moved to the shared
            // bindings.Tabs group. Only index 0, the slot tab, starts active, and each tab is
            // linked to its matching content: slot, combo or bonus.
            foreach (var (tab, i) in tabs.Select((tab, i) => (tab, i)))
            {
                Object.DestroyImmediate(tab.TabGroup.gameObject);
                SceneBuilder.Set(tab, "tabGroup", bindings.Tabs);
                SceneBuilder.Set(tab, "isActive", i == 0);
                SceneBuilder.Set(tab, "linkActivityWithThese", new List<GameObject> { contents[i] });
            }
            ShopScene.Under(bindings.SlotTab.gameObject, bindings.SlotTabLabel);
            ShopScene.Under(bindings.ComboTab.gameObject, bindings.ComboTabLabel);
            ShopScene.Under(bindings.DailyBonusTab.gameObject, bindings.DailyBonusTabLabel);
            ViewBuilder.CloseButton(ShopScene.Child(window.transform, "close").transform);
            ClansScene.Window(window, Uis.SlotsAndDailyBonuses, UiLayers.Regular, persistent: true);
            // As with the tavern, customCloseLogic is set on the ViewUiConfig after
            // ClansScene.Window.
            SceneBuilder.Set(window.GetComponent<ViewUiConfig>(), "customCloseLogic", true);
        }

        /// <summary>
        /// The town hall: its starter, the registration's data provider, the coffers' extra windows (blank: their views
        /// are not among the parts) and the window holding the coffers' money tab.
        /// </summary>
        private static void TownHall()
        {
            SceneBuilder.Add<TownHallStarter>("TownHallStarter", Converged);
            SceneBuilder.Add<TownHallRegistrationDataProvider>("TownHallRegistration", Converged, Registered);
            SceneBuilder.Add<TownHallCoffersExtraWindowsStarter>("TownHallCoffersExtraWindows", Converged, Registered);
            // The payers, debtors and set-fee windows are bare RectTransform prefabs, each with a
            // close child, registered on the overlay layer.
            foreach (var (name, ui) in new[] { ("TownHallPayers", Uis.TownHallPayers), ("TownHallDebtors", Uis.TownHallDebtors), ("TownHallSetFee", Uis.TownHallSetFee) })
            {
                var extra = ViewBuilder.Prefab<RectTransform>(name);
                ViewBuilder.CloseButton(ShopScene.Child(extra, "close").transform);
                ClansScene.Window(extra, ui, UiLayers.Overlay);
            }

            var window = ViewBuilder.Prefab<RectTransform>("TownHall");
            // The coffers' money tab is built as a child of the plain town hall window, together
            // with its data provider and bindings.
            var coffers = Ui(ViewBuilder.Build<TownHallCoffersMoneyCompound>("coffers", window.transform, Converged));
            ViewBuilder.Add<TownHallCoffersMoneyDataProvider>(coffers, Converged);
            ViewBuilder.Add<TownHallCoffersMoneyBindings>(coffers);
            var bindings = coffers.GetComponent<TownHallCoffersMoneyBindings>();
            // Each of these ten bindings fields is replaced by a money view from ShopScene.Money,
            // named after the field.
            foreach (var field in new[] { "clanWalletGoldMoney", "clanWalletCrystalMoney", "userWalletGoldMoney", "userWalletCrystalMoney", "userGoldMoneyContainer",
                         "userCrystalMoneyContainer", "entryFeeGoldMoneyContainer", "entryFeeCrystalMoneyContainer", "monthlyFeeGoldMoneyContainer", "monthlyFeeCrystalMoneyContainer" })
                ShopScene.Replace(bindings, field, ShopScene.Money(field, bindings.transform).gameObject);
            // All four fee containers start hidden.
            foreach (var fee in new[] { bindings.EntryFeeGoldMoneyContainer, bindings.EntryFeeCrystalMoneyContainer, bindings.MonthlyFeeGoldMoneyContainer, bindings.MonthlyFeeCrystalMoneyContainer })
                fee.SetActive(false);
            // The debt's coin and crystal texts, coloured by the debt's sign.
            foreach (var (field, view, text) in new[] { ("gv", bindings.UserGoldMoneyContainer, "coinField"), ("sv", bindings.UserGoldMoneyContainer, "coinField"),
                         ("cv", bindings.UserGoldMoneyContainer, "coinField"), ("rv", bindings.UserCrystalMoneyContainer, "premiumField") })
            {
                // The old text is read and destroyed before Set overwrites the field, because
                // afterwards the field no longer reaches it. Gold and silver both take coinField
                // from the user's gold container, and crystals take premiumField.
                Object.DestroyImmediate(SceneBuilder.Get<TextMeshProUGUI>(bindings, field).gameObject);
                SceneBuilder.Set(bindings, field, SceneBuilder.Get<TextMeshProUGUI>(view.GetComponent<GeneralMoneyView>(), text));
            }
            foreach (var label in new[] { bindings.EntryFeeLabel, bindings.MonthlyFeeLabel }) Ui(label.gameObject);
            Dropdown(bindings.AddToBalanceDropdown);
            foreach (var (button, text) in new[] { (bindings.PayersButton, bindings.PayersButtonText), (bindings.DebtorsButton, bindings.DebtorsButtonText),
                         (bindings.SetFeeButton, bindings.SetFeeButtonText), (bindings.AddToBalanceButton, bindings.AddToBalanceButtonText) })
            {
                // Each of the four buttons is grouped with its text and gets a CanvasGroup and a
                // SimpleHintInvoker.
                ShopScene.Under(button.gameObject, text);
                button.gameObject.AddComponent<CanvasGroup>();
                button.gameObject.AddComponent<SimpleHintInvoker>();
            }
            ViewBuilder.CloseButton(ShopScene.Child(window.transform, "close").transform);
            // The town hall window is persistent like the others, but its ViewUiConfig's
            // customCloseLogic is left unset.
            ClansScene.Window(window, Uis.TownHallCommon, UiLayers.Regular, persistent: true);
        }

        /// <summary>A dropdown (005) in its plainest form: the label (a button opening the list), the list with its row template.</summary>
        private static void Dropdown(DropDownCompound dropdown)
        {
            Ui(SceneBuilder.Get<GameObject>(dropdown, "itemsGroup"));
            // The dropdown's label gets a Button so that it can act as the opener.
            SceneBuilder.Get<TextMeshProUGUI>(dropdown, "label").gameObject.AddComponent<Button>();
            var item = Ui(ViewBuilder.Build<DropDownItemCompound>("item", SceneBuilder.Get<GameObject>(dropdown, "itemContent").transform));
            item.gameObject.AddComponent<Image>();
            item.gameObject.AddComponent<Button>();
            // The row built under itemContent, with an Image and a Button, replaces the dropdown's
            // item template.
            ShopScene.Replace(dropdown, "item", item.gameObject);
        }

        /// <summary>A money item (005) with a blank icon per currency.</summary>
        private static MoneyItemCompound MoneyItem() => ViewBuilder.Prefab<MoneyItemCompound>("MoneyItem", Converged,
            ("sprites", Sprites(nameof(MoneyType), (int)MoneyType.CrystalLittle + 1)));

        /// <summary>A copy of a prefab as a view's part.</summary>
        private static GameObject Instance(Component prefab, Transform parent)
        {
            var copy = Object.Instantiate(prefab.gameObject, parent);
            // The name is copied back because Instantiate gives the copy the prefab's name with
            // "(Clone)" appended.
            copy.name = prefab.name;
            return copy;
        }

        /// <summary>
        /// Sprites are numbered from 1, so Sprites("prize", 5) gives prize1 to prize5. The name is
        /// set on each 1 by 1 texture, not on the sprite.
        /// </summary>
        private static List<Sprite> Sprites(string name, int count) => Enumerable.Range(1, count)
            .Select(i => Sprite.Create(new Texture2D(1, 1) { name = name + i }, new Rect(0, 0, 1, 1), Vector2.zero)).ToList();

        /// <summary>
        /// Returns the same component it was given, so the call can wrap a prefab or build
        /// expression inline.
        /// </summary>
        private static T Ui<T>(T component) where T : Component
        {
            Ui(component.gameObject);
            return component;
        }

        private static GameObject Ui(GameObject go)
        {
            // A RectTransform is added only when the object has none, so calling this on an object
            // that already has one leaves it unchanged.
            if (!go.GetComponent<RectTransform>()) go.AddComponent<RectTransform>();
            return go;
        }
    }
}

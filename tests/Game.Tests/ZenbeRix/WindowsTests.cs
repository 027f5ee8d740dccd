/*
 * Tests four ZenbeRix windows, each opened by id through the UI manager and driven by UI commands.
 * Helpers read texts and activity by scene path, and item models come from fakes whose copies
 * record the amounts set on them. The tests check the currency choice, the item count, the stepper
 * form and the newbie pack; the newbie pack test also swaps the item services in the registry for
 * doubles.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Start;
using Start.Scenes;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;
using ZenbeRix.ChoiceCurrency.Scripts;
using ZenbeRix.Common.Universal;
using ZenbeRix.ItemCount.Scripts;
using ZenbeRix.NewbiePack.Scripts;
using ZenbeRix.StepperForm.Scripts;

namespace Game.Tests.ZenbeRix
{
    public class WindowsTests : LoginTest
    {
        /// <summary>
        /// The UI manager returns the opened window's object, and T is fetched as a component of
        /// it.
        /// </summary>
        private static T Open<T>(Uis ui) => Shortcuts.UIManager.OpenArbitraryUi(ui).GetComponent<T>();

        /// <summary>
        /// Throws if the path is not in the scene, so use it only on paths known to exist.
        /// </summary>
        private static string Text(string path) => EngineLoop.FindPath(path).GetComponent<TMP_Text>().text;

        /// <summary>
        /// Gives false both for an inactive object and for a missing path.
        /// </summary>
        private static bool Active(string path) => EngineLoop.FindPath(path)?.activeInHierarchy == true;

        /// <summary>An item model as the items parts give it: a stack of that many, whose copies record their amount.</summary>
        private static IItemModel Stack(long articule, int amount, List<int> copyAmounts = null) => Fake<IItemModel>.Of(
            ("IsFullDataSet", _ => true), ("ArticuleId", _ => articule), ("Amount", _ => amount),
            ("CloneUnmodified", _ => Fake<IItemModel>.Of(("Amount", _ => amount), ("set_Amount", a => { copyAmounts?.Add((int)a[0]); return null; }))));

        [Fact]
        public void TheCurrencyChoiceOffersOnlyThePricedCurrenciesAndAnswersTheTickedOne()
        {
            StartAndSignIn();
            // Starts at -2 so that any answer the window gives, including 0, is visible.
            var chosen = -2;
            var cancelled = false;
            // Coins cost 120, premium 0 and art 3; the zero-priced currency is expected to be
            // hidden.
            Open<IChoiceCurrencyWindow>(Uis.SmithyRepairChoiceCurrencyWindow).Set(120, 0m, 3, c => chosen = c, () => cancelled = true);
            Frames(1);
            const string window = "UI/regularContainer/ChoiceCurrencyWindow(Clone)/_bindings/";
            Assert.Equal((true, false, true), (Active(window + "_coinsGroup"), Active(window + "_premiumGroup"), Active(window + "_artGroup")));
            Assert.Equal("3", Text(window + "_artValue"));
            Command($"click {window}_artCheckbox");
            Command($"click {window}_yesButton");
            // Ticking the art checkbox answers 2, and the cancel callback is not called.
            Assert.Equal((2, false), (chosen, cancelled));
            Assert.Null(EngineLoop.FindPath("UI/regularContainer/ChoiceCurrencyWindow(Clone)"));
        }

        [Fact]
        public void TheItemCountKeepsTheCountWithinTheStackAndAnswersTheItemAndItsCountedCopy()
        {
            StartAndSignIn();
            var counts = new List<int>();
            var stack = Stack(42, 5, counts);
            (IItemModel original, IItemModel copy) answer = default;
            var window = Open<IItemCountWindow>(Uis.ItemCountWindow);
            window.Set("How many?", (o, c) => answer = (o, c));
            window.SetItem(stack);
            Frames(1);
            const string path = "UI/regularContainer/ItemCountWindow(Clone)/_bindings/";
            Assert.Same(stack, EngineLoop.FindPath(path + "_itemItem").GetComponent<IItem>().Model);
            // Typing 9 into a stack of 5 is clamped back to 5.
            Command($"type {path}_numericStepper/inputField 9");
            Assert.Equal("5", EngineLoop.FindPath(path + "_numericStepper/inputField").GetComponent<TMP_InputField>().text);
            Command($"click {path}_yesButton");
            Assert.Same(stack, answer.original);
            // The copies' Amount was set to 1 and then to 5, the count chosen.
            Assert.Equal(new[] { 1, 5 }, counts);
        }

        [Fact]
        public void TheStepperFormCommitsTheAmountWithinItsRange()
        {
            StartAndSignIn();
            var committed = 0;
            Open<IStepperForm>(Uis.StepperForm).Show("Top up", "crystals", amount => committed = amount);
            Frames(1);
            const string path = "UI/regularContainer/StepperForm(Clone)/_bindings/";
            Assert.Equal(("Top up", "crystals"), (Text(path + "_title"), Text(path + "_currency")));
            // 20000 is above the form's range and is committed as 10000.
            Command($"type {path}_numericStepper/inputField 20000");
            Command($"click {path}_commitButton");
            Assert.Equal(10000, committed);
        }

        [Fact]
        public void TheNewbiePackShowsItsItemsAndBuysThroughItsUrlWhichAnswersUnpaid()
        {
            var produced = new List<IItemModel>();
            StartAndSignIn();
            // Items by articule and the pooled items come from doubles here, in place of the program's own.
            Boot.Registry.Unregister(Boot.Registry.Ask<IItemsInfoProvider>());
            Boot.Registry.Unregister(Boot.Registry.Ask<IItemsFactory>());
            // The info provider double answers at once, calling the callback with a one-item stack
            // for each requested articule.
            Boot.Registry.Register(Fake<IItemsInfoProvider>.Of(("FetchItemModelsForItemArticuleIds",
                a => { ((System.Action<List<IItemModel>>)a[1])(((long[])a[0]).Select(id => Stack(id, 1)).ToList()); return null; })));
            // Records each model the window asks to show and returns a blank fake item.
            Boot.Registry.Register(Fake<IItemsFactory>.Of(("ProduceRegularItemFromPool", a => { produced.Add((IItemModel)a[0]); return Fake<IItem>.Of(); })));
            var bought = false;
            var window = Open<INewbiePackWindow>(Uis.BuyNewbiePackageWindow);
            window.OnBought += () => bought = true;
            // The articule list holds (7, 2) twice; the produced models show 7 and 9 once each.
            window.Set("Starter pack", new List<(long, int)> { (7, 2), (9, 1), (7, 2) }, 50, "xml/newbie_pack.php?mode=buy&id=1");
            Frames(1);
            Assert.Equal(new long[] { 7, 9 }, produced.Select(m => m.ArticuleId));
            Command("click UI/regularContainer/NewbiePackWindow(Clone)/_bindings/_buyButton");
            // The price of 50 appears in the confirmation before buying.
            Assert.Contains("50", Shown("YesNoWindow"));
            Command("click UI/overlayContainer/YesNoWindow(Clone)/yesButton");
            RunUntil(() => Shown("MessageDisplay") != null);
            // The server answers that the pack is not paid, so OnBought must not be raised.
            Assert.Equal("Not paid: you have not enough crystals.", Shown("MessageDisplay"));
            Assert.True(Requested("xml/newbie_pack.php?mode=buy&id=1"));
            Assert.False(bought);
        }
    }
}

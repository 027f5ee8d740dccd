/*
 * Drives the smithy window as the smith player, covering the craft tab's recipe list and
 * favourites, choosing, starting, cancelling and instantly finishing crafts, dropping a
 * profession, and the drill tab. Tests begin with EnterTheSmithy, and Start has to follow Choose
 * because it types into the controls of the recipe Choose selected. Assertions read two files the
 * smith owns: SmithyFile for favourites, crafts, professions and rest, and ItemsFile for the
 * backpack. Waits follow the window's own fields, such as the pieces-left text, except where a
 * value must stay unchanged and a fixed number of frames is run instead.
 */
using System.IO;
using Prividex.Code.Common.EnumsAndConstants;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Economy
{
    /// <summary>The smithy (201), entered through the HUD's smithy link by smith (who has its resources, tokens and drills).</summary>
    public class SmithyTests : EconomyTest
    {
        private const string Craft = "UI/regularContainer/Smithy(Clone)/craft/";
        private const string Recipe = Craft + "bindings/recipesViewport/largeRecipesContainer/recipe(Clone)/";
        /// <summary>
        /// Fields of the selected recipe's panel, which the craft tests read after Choose.
        /// </summary>
        private const string Selected = Craft + "selection/bindings/mainPart/";

        /// <summary>
        /// The favourite wait checks File.Exists before reading this file, so it does not throw if
        /// the file is not yet there.
        /// </summary>
        private string SmithyFile => Path.Combine(DataDir, "smithy", "smith.xml");
        /// <summary>
        /// Hides the inherited ItemsFile, so every item assertion in this class reads the smith's
        /// own backpack.
        /// </summary>
        private new string ItemsFile => Path.Combine(DataDir, "items", "smith.xml");

        private void EnterTheSmithy()
        {
            StartProgram();
            SignIn("smith", "smith123");
            RunUntil(() => State == GameStates.MainSquare);
            Command("click HUD/Frame/smithyButton");
            // A recipe title in the sufficient-mastery field means the recipe list has been
            // filled.
            RunUntil(() => Text(Recipe + "titleFieldForSufficientMastery") != null);
        }

        /// <summary>Chooses the first recipe the list shows (the search narrows it to one).</summary>
        private void Choose(string search)
        {
            Command($"type {Craft}bindings/searchInputField {search}");
            // The search must equal a recipe title exactly, because the wait compares the first
            // recipe's title with it; the selection panel then reads "Makes " followed by that
            // title.
            RunUntil(() => Text(Recipe + "titleFieldForSufficientMastery") == search);
            Command($"click {Recipe}selectButton");
            RunUntil(() => Text(Selected + "resultTitleField") == "Makes " + search);
        }

        [Fact]
        public void TheRecipesOfTheFirstProfessionShowAndAFavouriteIsKeptByTheServerAndFiltered()
        {
            EnterTheSmithy();
            Assert.Equal("Blacksmith (10)", Text(Craft + "bindings/tabsLayout/tabsContainer/profession(Clone)/title"));
            Assert.Equal("Steel dagger", Text(Recipe + "titleFieldForSufficientMastery"));
            Command($"click {Recipe}addToFavoritesButton");
            // Once the favourite click goes through, the file holds a favorite element for recipe
            // 11.
            RunUntil(() => File.Exists(SmithyFile) && File.ReadAllText(SmithyFile).Contains("<favorite recipe=\"11\" />"));
            Command($"click {Craft}bindings/favoritesFilter");
            RunUntil(() => Text(Recipe + "titleFieldForSufficientMastery") == "Steel dagger");
            // With the favourites filter on, exactly one recipe compound is left in the list.
            Assert.Single(EngineLoop.FindPath(Craft + "bindings/recipesViewport/largeRecipesContainer").GetComponentsInChildren<Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.CraftRecipeCompound>());
        }

        /// <summary>
        /// The amount stepper and craft button sit under the panel's whileNotCrafting branch.
        /// </summary>
        private const string Controls = Selected + "whileNotCrafting/controlsInteractivityCanvasGroup/";

        /// <summary>Starts making so many of the chosen recipe, and waits until the list shows it being made.</summary>
        private void Start(int amount)
        {
            Command($"type {Controls}amountStepper/inputField {amount}");
            Command($"click {Controls}craftButton");
            // The wait matches "{amount} left" exactly, so Start returns only once the craft is
            // running for that amount.
            RunUntil(() => Text(Selected + "piecesLeftField") == $"{amount} left");
        }

        [Fact]
        public void ACraftTakesTheResourcesAndStoppingItGivesThemBack()
        {
            EnterTheSmithy();
            Choose("Steel dagger");
            // The resource row reads 1/2 for one piece and 2/2 for two: the left figure follows
            // the amount and the right one stays at 2.
            Assert.Equal("1/2", Text(Selected + "resourcesContainer/resource(Clone)/amountsTextField"));
            Command($"type {Controls}amountStepper/inputField 2");
            Assert.Equal("2/2", Text(Selected + "resourcesContainer/resource(Clone)/amountsTextField"));
            Start(2);
            Assert.Contains("count=\"2\"", File.ReadAllText(SmithyFile));
            // Starting two pieces uses both resource units held, so no Ruby title is left in the
            // backpack.
            Assert.DoesNotContain("<title>Ruby</title>", File.ReadAllText(ItemsFile));
            Assert.StartsWith("2 in ", Text(Recipe + "inProgressField"));

            Command($"click {Selected}whileCrafting/cancelButton");
            // Cancelling clears both the panel's pieces-left field and the list's in-progress
            // field. The file then drops the craft element and the ruby comes back.
            RunUntil(() => Text(Selected + "piecesLeftField") == null && Text(Recipe + "inProgressField") == null);
            Assert.DoesNotContain("<craft recipe=", File.ReadAllText(SmithyFile));
            Assert.Contains("<title>Ruby</title>", File.ReadAllText(ItemsFile));
        }

        [Fact]
        public void ARecipeChosenWhileAnotherIsMadeKeepsItsTimesWhenTheTabShowsAgain()
        {
            EnterTheSmithy();
            Choose("Steel dagger");
            Start(2);
            Choose("Iron sword");
            // These are the times of the second recipe, chosen while the dagger craft is still
            // running.
            var times = new[] { Text(Selected + "currentTimeField"), Text(Selected + "totalTimeField") };
            Command("click UI/regularContainer/Smithy(Clone)/tabsLayout/drillTab");
            Command("click UI/regularContainer/Smithy(Clone)/tabsLayout/craftTab");
            // The times must stay as they were, so there is nothing to wait for; a fixed 15 frames
            // lets the tab redraw first.
            Frames(15);
            Assert.Equal(times, new[] { Text(Selected + "currentTimeField"), Text(Selected + "totalTimeField") });
        }

        [Fact]
        public void TheInstantBuyMakesTheRestAtOnceForForgeTokens()
        {
            EnterTheSmithy();
            Choose("Steel dagger");
            Start(2);
            Command($"click {Selected}whileCrafting/boostButton");
            const string instant = "UI/overlayContainer/InstantCraft(Clone)/";
            // The instant-craft overlay asks for 4 forge tokens to finish the two remaining
            // pieces.
            RunUntil(() => Text(instant + "item/amountField") == "4");
            Assert.Equal(new[] { "Steel dagger", "Forge token" }, new[] { Text(instant + "recipeTitle"), Text(instant + "item/titleField") });
            Command($"click {instant}buyButton");
            // The wait covers both the finished craft and the closed overlay; TrimEnd removes the
            // trailing slash so the path names the overlay object itself.
            RunUntil(() => Text(Selected + "piecesLeftField") == null && EngineLoop.FindPath(instant.TrimEnd('/')) == null);
            var items = File.ReadAllText(ItemsFile);
            Assert.DoesNotContain("<title>Forge token</title>", items);
            // The pattern allows other attributes between art_id and amount, but both must sit in
            // one tag.
            Assert.Matches("art_id=\"1013\"[^>]* amount=\"2\"", items);
        }

        [Fact]
        public void DroppingAProfessionAsksFirstThenTheServerForgetsItAndItsTabGoes()
        {
            EnterTheSmithy();
            Command($"click {Craft}bindings/dropProfessionRoot/dropProfessionButton");
            RunUntil(() => EngineLoop.FindPath("UI/overlayContainer/YesNoWindow(Clone)/yesButton") != null);
            Command("click UI/overlayContainer/YesNoWindow(Clone)/yesButton");
            // After the drop, the first tab shows the next profession, Jeweller.
            RunUntil(() => Text(Craft + "bindings/tabsLayout/tabsContainer/profession(Clone)/title") == "Jeweller (3)");
            Assert.DoesNotContain("<prof id=\"1\"", File.ReadAllText(SmithyFile));
            // The jeweller tab has no recipe, so no title field is found.
            Assert.Null(Text(Recipe + "titleFieldForSufficientMastery"));
        }

        [Fact]
        public void DrillingPutsTheBackpacksDrillsOfTheItemsColourIntoItsSlotsAndThePlayerRests()
        {
            EnterTheSmithy();
            const string drill = "UI/regularContainer/Smithy(Clone)/drill/";
            Command("click UI/regularContainer/Smithy(Clone)/tabsLayout/drillTab");
            RunUntil(() => Text(drill + "bindings/itemsViewport/itemsContainer/drillItem(Clone)/titleField") == "Silver ring");
            Assert.Equal("2 slots", Text(drill + "bindings/itemsViewport/itemsContainer/drillItem(Clone)/drillSlotsField"));
            Command($"click {drill}bindings/itemsViewport/itemsContainer/drillItem(Clone)/selectButton");
            const string chosen = drill + "selection/bindings/mainPart/";
            // Selecting the ring shows its colour, and the drill group then shows how many drills
            // of that colour the backpack holds.
            RunUntil(() => Text(chosen + "colorField") == "Colour blue");
            Assert.Equal("2", Text(chosen + "drillItemGroup/drill/amountField"));
            Command($"type {chosen}controlsInteractivityCanvasGroup/amountStepper/inputField 2");
            // With the amount set to 2, the shown drilling time is 2m 0s.
            Assert.Equal("Drilling takes 2m 0s", Text(chosen + "drillTimeField"));
            Command($"click {chosen}controlsInteractivityCanvasGroup/drillButton");
            RunUntil(() => Said("Silver ring is drilled."));
            var items = File.ReadAllText(ItemsFile);
            Assert.DoesNotContain("<title>Sapphire drill</title>", items);
            Assert.Contains("drill_slots=\"0\"", items);
            // Both slots are filled (drill_slots 0), the sapphire drills are used up, and
            // rest_until is no longer 0, so the player is resting.
            Assert.DoesNotContain("rest_until=\"0\"", File.ReadAllText(SmithyFile));
            // Reloaded, the list holds no item with a free slot: the ring is gone and nothing is chosen.
            RunUntil(() => Text(drill + "bindings/itemsViewport/itemsContainer/drillItem(Clone)/titleField") == null);
            Assert.Equal("Choose an item to drill.", Text(drill + "selection/bindings/instructionsField"));
        }
    }
}

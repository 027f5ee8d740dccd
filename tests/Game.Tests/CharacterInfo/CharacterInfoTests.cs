/*
 * Checks the character info window: the player's own profile opened from the HUD, and another
 * player's profile opened from the chat. Each test first signs in as hero, then waits until the
 * player model is populated, the game is in the main square and the HUD's player info button is in
 * the dump. It then drives the window with console commands on hierarchy paths built from three
 * nested constants. Results are read from EngineLoop.Dump as a path followed by quoted text, and
 * saved changes from hero.xml under DataDir, which the server rewrites. One test edits that file
 * before signing in, so the server starts with fewer crystals.
 */
using System.IO;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.PlayerData;
using Start;
using UnityEngine.Engine;
using VelroLix.Chat;
using Xunit;

namespace Game.Tests.CharacterInfo
{
    /// <summary>The character info window: the HUD's player info button opens the player's own profile, a player's chat
    /// context menu another's.</summary>
    public class CharacterInfoTests : LoginTest
    {
        /// <summary>
        /// Profile and Main extend this root, so a change in the window's hierarchy moves every
        /// path below it. The window opened from the chat has a different root,
        /// CharacterInfoFromIButton.
        /// </summary>
        private const string Window = "UI/regularContainer/CharacterInfoFromTopPanelButton(Clone)/";
        private const string Profile = Window + "rightGroup/profile/";
        private const string Main = Profile + "_mainController/";

        /// <summary>
        /// Searches the whole dump's text, so a bare fragment may match any node; callers pass a
        /// full path with the quoted text to pin down one node.
        /// </summary>
        private static bool Shows(string text) => EngineLoop.Dump().Contains(text);

        /// <summary>
        /// False both when no object is found at the path and when the object or one of its parents
        /// is inactive; comparing with true turns the null for a missing path into false.
        /// </summary>
        private static bool Active(string path) => EngineLoop.FindPath(path)?.activeInHierarchy == true;

        /// <summary>
        /// Read from disk on every access, so RunUntil can poll it for the server's writes made
        /// after the test started.
        /// </summary>
        private string HeroFile => File.ReadAllText(Path.Combine(DataDir, "players", "hero.xml"));

        private void SignInAsHero()
        {
            StartProgram();
            SignIn("hero", "hero123");
            // The button is only in the dump once the HUD is up; the populated model and the main
            // square state are waited on as well before the profile is opened.
            RunUntil(() => Ask<ICurrentPlayerModelProvider>().GetPlayerModel().IsPopulated
                && Ask<IGameModelProvider>().GetGameModel().GameState == GameStates.MainSquare && Shows("HUD/Frame/playerInfoButton"));
        }

        /// <summary>Opens the player's own profile with the HUD's player info button.</summary>
        private void Open()
        {
            SignInAsHero();
            // The name text is waited on because it appears once the profile's data has arrived;
            // the tests assert on the dump right after Open returns.
            Command("click HUD/Frame/playerInfoButton");
            RunUntil(() => Shows(Main + "_personalDataController/_nameController/_viewViewGo/_viewController/_text  \"Hero of the Square\""));
        }

        [Fact]
        public void ThePlayersOwnProfileShowsHisDataAndMayBeEdited()
        {
            Open();
            // One dump is taken and reused, so every assertion below reads the same frame.
            var dump = EngineLoop.Dump();
            Assert.Contains(Main + "_personalDataController/_birthdayController/_viewGo/_viewController/_text  \"5.11.1990\"", dump);
            Assert.Contains(Main + "_playerInfoController/_clanRow/_text  \"Iron Hammers\"", dump);
            Assert.Contains(Main + "_accountController/_descriptionText  \"Silver\"", dump);
            Assert.Contains(Main + "_professionsController/_row1Rect/_alchemyText  \"Blacksmith\"", dump);
            // The edit button and the specs tab show only on the player's own profile; the
            // read-only test asserts both are inactive there.
            Assert.True(Active(Main + "_personalDataController/_nameController/_editButton"));
            Assert.True(Active(Profile + "tabs/specsTab"));
        }

        [Fact]
        public void AnotherPlayersProfileFromTheChatIsReadOnly()
        {
            SignInAsHero();
            // Publishes the info action for smith on the chat's MenuActions stream, as the chat
            // context menu does, which opens a separate window from the HUD's.
            Boot.ChatValues.MenuActions.Publish(new ContextMenuAction(ContextMenuActionType.info, new User("smith", 1013)));
            const string other = "UI/regularContainer/CharacterInfoFromIButton(Clone)/";
            // The other player's window opens with its right group hidden; activateRightButton has
            // to be clicked before the profile shows.
            RunUntil(() => Active(other + "activateRightButton"));
            Assert.False(Active(other + "rightGroup"));
            Command($"click {other}activateRightButton");
            // The second condition has no path, so it matches any node's "Copper" account text,
            // which tells smith's data apart from hero's Silver.
            RunUntil(() => Shows(other + "rightGroup/profile/_mainController/_playerInfoController/_clanRow/_text  \"Iron Hammers\"")
                && Shows("_accountController/_descriptionText  \"Copper\""));
            Assert.False(Active(other + "rightGroup/profile/_mainController/_personalDataController/_nameController/_editButton"));
            Assert.False(Active(other + "rightGroup/profile/tabs/specsTab"));
        }

        [Fact]
        public void ANameEditCancelledLeavesTheNameAsItWas()
        {
            Open();
            const string name = Main + "_personalDataController/_nameController/";
            Command($"click {name}_editButton");
            Command($"type {name}_editViewGo/_editController/_inputField Someone Else");
            // Typed text is dropped on cancel; the dump is read straight after, with no waiting,
            // so the view is back at once.
            Command($"click {name}_editViewGo/_editController/cancel");
            Assert.Contains(name + "_viewViewGo/_viewController/_text  \"Hero of the Square\"", EngineLoop.Dump());
        }

        [Fact]
        public void TheAboutTextIsEditedAndSaved()
        {
            Open();
            const string about = Profile + "_aboutController/_mainGO/_aboutCompound/";
            Command($"click {Profile}tabs/aboutTab");
            RunUntil(() => Shows(about + "_viewGo/_text  \"Came with the first caravan.\""));
            Command($"click {about}_editButton");
            Command($"type {about}_editGo/_inputField Came with the second caravan.");
            Command($"click {about}_editGo/ok");
            // Saving goes through the server, so the test waits for the file to change before
            // checking the view.
            RunUntil(() => HeroFile.Contains("<personal_about>Came with the second caravan.</personal_about>"));
            Assert.Contains(about + "_viewGo/_text  \"Came with the second caravan.\"", EngineLoop.Dump());
            // The rest of the profile is sent as it is.
            Assert.Contains("<personal_motto>Steel and patience.</personal_motto>", HeroFile);
            Assert.Contains("<line name=\"Дата рождения\">5.11.1990</line>", HeroFile);
        }

        [Fact]
        public void TheSpecsListTheCharacteristicsAndReputations()
        {
            Open();
            Command($"click {Profile}tabs/specsTab");
            const string specs = Profile + "_specsController/_mainGO/";
            // One caption from the characteristics and one from the reputations, so both lists are
            // filled before the dump is searched.
            RunUntil(() => Shows("_captionText  \"Strength\"") && Shows("_captionText  \"The smiths' guild\""));
            // A characteristic of no value at all is not listed.
            Assert.DoesNotContain("\"Luck\"", EngineLoop.Dump());
            Assert.Contains(specs + "_battleSpecsController/_elementsParent/characteristic(Clone)/_totalText  \"17\"", EngineLoop.Dump());
        }

        [Fact]
        public void TheSpecsTabShownAgainShowsItsListsNotThePreloader()
        {
            Open();
            Command($"click {Profile}tabs/specsTab");
            RunUntil(() => Shows("_captionText  \"Strength\""));
            Command($"click {Profile}tabs/mainTab");
            Command($"click {Profile}tabs/specsTab");
            // Gives the tab ten frames in which a preloader could come up again; it must stay
            // hidden and the list's rows must still be shown.
            Frames(10);
            Assert.False(Active(Profile + "_specsController/_preloaderGO"));
            Assert.Contains(Profile + "_specsController/_mainGO/_battleSpecsController/_elementsParent/characteristic(Clone)/_totalText  \"17\"", EngineLoop.Dump());
        }

        [Fact]
        public void TheAccountOfferIsShownAndAnAccountBoughtWithCrystals()
        {
            Open();
            Command($"click {Main}_accountController/_buyAccountGo");
            const string offer = Profile + "_mainController/_buyAccountGO/_accountBuyController/_compound/";
            RunUntil(() => Shows(offer + "_accountsRoot/Gold/_descriptionText  \"Gold\""));
            Assert.Contains(offer + "_currentAccount/_descriptionText  \"Silver\"", EngineLoop.Dump());
            const string gold = offer + "_accountsRoot/Gold/_costsRoot/";
            // A cost toggle has to be picked before the buy button opens the confirmation dialog.
            Command($"click {gold}cost(Clone)/_toggle");
            Command($"click {gold}_buyButtonGo");
            const string dialog = "UI/overlayContainer/BuyAccountDialog(Clone)/";
            RunUntil(() => Shows(dialog + "_accNameText  \"Gold\"") && Shows(dialog + "_accPriceCrysText  \"10\""));
            Command($"click {dialog}buy");
            RunUntil(() => HeroFile.Contains("<account>Gold</account>"));
            // The hero starts with 12.5 crystals (the refusal test replaces that value), and Gold
            // costs 10, so 12.5 - 10 leaves 2.5.
            Assert.Contains("<user_money_real>2.5</user_money_real>", HeroFile);
            // The offer's current account follows the purchase without the window being reopened.
            RunUntil(() => Shows(offer + "_currentAccount/_descriptionText  \"Gold\""));
        }

        [Fact]
        public void AnAccountBeyondThePlayersCrystalsIsRefusedWithTheServersMessage()
        {
            // Written before Open so the server reads 5 crystals, fewer than the 10 Gold costs.
            File.WriteAllText(Path.Combine(DataDir, "players", "hero.xml"), HeroFile.Replace("<user_money_real>12.5<", "<user_money_real>5<"));
            Open();
            Command($"click {Main}_accountController/_buyAccountGo");
            const string gold = Profile + "_mainController/_buyAccountGO/_accountBuyController/_compound/_accountsRoot/Gold/_costsRoot/";
            // With no offer text waited on here, the toggle's being active is the sign that the
            // offer has loaded.
            RunUntil(() => Active(gold + "cost(Clone)/_toggle"));
            Command($"click {gold}cost(Clone)/_toggle");
            Command($"click {gold}_buyButtonGo");
            RunUntil(() => Active("UI/overlayContainer/BuyAccountDialog(Clone)/buy"));
            Command("click UI/overlayContainer/BuyAccountDialog(Clone)/buy");
            RunUntil(() => Message("You do not have enough money."));
            // A refused purchase leaves the stored account as it was.
            Assert.Contains("<account>Silver</account>", HeroFile);
        }
    }
}

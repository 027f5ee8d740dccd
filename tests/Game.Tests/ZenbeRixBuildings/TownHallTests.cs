/*
 * Tests the town hall's coffers screen and its registration data provider. The screen tests
 * rewrite a player's saved state so that signing in opens the town hall, then check deposits both
 * on screen and in the clan money saved in townhall/7.xml. The chief gets working leader buttons,
 * while a member gets dimmed ones and a refused deposit. The registration test saves an entry,
 * uploads a custom crest with a one-use token and sends the entry, reloading the model after each
 * step.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Game.Tests.Economy;
using Prividex.Code.Common.EnumsAndConstants;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;
using ZenbeRix.TownHall.Scripts.TownHallRegistration;

namespace Game.Tests.ZenbeRixBuildings
{
    /// <summary>The town hall (004), entered with the main data's state heraldBuildingObject.</summary>
    public class TownHallTests : EconomyTest
    {
        private const string Coffers = "UI/regularContainer/TownHall(Clone)/coffers/";

        /// <summary>
        /// Reads the coin field of one coffers view, named by the part of the path after coffers/.
        /// </summary>
        private static string Coins(string view) => Text(Coffers + view + "/coinGroup/coinField");

        /// <summary>
        /// Replaces the exact text state="MainObject" with the town hall's state in the player's
        /// file before the program starts, so the sign-in that follows lands inside; a file without
        /// that text is written back unchanged. The password is the login followed by 123.
        /// </summary>
        private void EnterTheTownHall(string login)
        {
            var player = Path.Combine(DataDir, "players", login + ".xml");
            File.WriteAllText(player, File.ReadAllText(player).Replace("state=\"MainObject\"", "state=\"heraldBuildingObject\""));
            StartProgram();
            SignIn(login, login + "123");
        }

        private static CanvasGroup Leader(string button) => EngineLoop.FindPath(Coffers + button).GetComponent<CanvasGroup>();

        private long ClanCoins() => (long)XDocument.Load(Path.Combine(DataDir, "townhall", "7.xml")).Root.Attribute("clanMoney");

        [Fact]
        public void TheChiefSeesTheCoffersDepositsIntoThemAndOpensThePayersAndLeaving()
        {
            EnterTheTownHall("hero");
            RunUntil(() => Coins("clanWalletGoldMoney") == "250000");
            Assert.Equal("1500", Coins("userWalletGoldMoney"));
            Assert.Equal("15", Text(Coffers + "clanWalletCrystalMoney/premiumGroup/premiumField"));
            // The chief has no debt but a prepayment, and the chief's buttons.
            Assert.Equal("+", Text(Coffers + "userGoldMoneyLabel"));
            Assert.Equal("2000", Coins("userGoldMoneyContainer"));
            Assert.True(Leader("payersButton").interactable);

            // Five in the silver stepper moves 500 coins: the coffers go from 250000 to 250500 and
            // the player's wallet from 1500 to 1000, both on screen and in the saved clan file.
            Command($"type {Coffers}silverNumericStepper/inputField 5");
            Command($"click {Coffers}addToBalanceButton");
            RunUntil(() => Coins("clanWalletGoldMoney") == "250500");
            Assert.Equal("1000", Coins("userWalletGoldMoney"));
            Assert.Equal(1000, Coins());
            Assert.Equal(250500, ClanCoins());

            Command($"click {Coffers}payersButton");
            RunUntil(() => EngineLoop.FindPath("UI/overlayContainer/TownHallPayers(Clone)") != null);

            Command("click UI/regularContainer/TownHall(Clone)/close");
            RunUntil(() => State == GameStates.MainSquare);
            Assert.True(Requested("exit.php?mode=xml"));
        }

        [Fact]
        public void AMemberSeesDebtsAndNoChiefsButtonsAndADepositBeyondThePlayersCoinsIsRefused()
        {
            EnterTheTownHall("smith");
            RunUntil(() => Coins("userGoldMoneyContainer") == "3000");
            // The "-" label marks the member's 3000 as a debt, where the chief's label reads "+".
            Assert.Equal("-", Text(Coffers + "userGoldMoneyLabel"));
            Assert.Equal("1", Text(Coffers + "userCrystalMoneyContainer/premiumGroup/premiumField"));
            // Each leader button is both disabled and drawn at half opacity.
            foreach (var button in new[] { "payersButton", "debtorsButton", "setFeeButton" })
            {
                Assert.False(Leader(button).interactable);
                Assert.Equal(0.5f, Leader(button).alpha);
            }

            // One in the gold stepper is more than the member holds, so the refusal text appears
            // and the clan's saved money stays at 250000.
            Command($"type {Coffers}goldNumericStepper/inputField 1");
            Command($"click {Coffers}addToBalanceButton");
            RunUntil(() => Said(NotEnoughMoneyText));
            Assert.Equal(250000, ClanCoins());
        }

        private const string NotEnoughMoneyText = "You do not have enough money.";

        [Fact]
        public void ARegistrationEntryIsSavedGetsAnUploadedCrestAndIsSentForItsPrice()
        {
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => State == GameStates.MainSquare);
            var provider = Ask<TownHallRegistrationDataProvider>();
            // Builds a fresh model from each reply of LoadClanInfoData, so each call shows the
            // entry as the provider now reports it.
            TownHallRegistrationModel Load()
            {
                TownHallRegistrationModel model = null;
                provider.LoadClanInfoData(data => (model = ScriptableObject.CreateInstance<TownHallRegistrationModel>()).Construct(data));
                RunUntil(() => model != null);
                return model;
            }
            // Returns the reply's error attribute, where "0" is the success value the assertions
            // expect.
            string Answer(System.Action<System.Action<XElement>> request)
            {
                string error = null;
                request(root => error = root.Attribute("error").Value);
                RunUntil(() => error != null);
                return error;
            }

            var entry = Load();
            // The state is 0 before anything is saved; saving moves it to 1 and sending moves it
            // to 2.
            Assert.Equal(0, (int)entry.State);
            // The two default crests and the empty custom one.
            Assert.Equal(new[] { false, false, true }, entry.ArmsList.ConvertAll(arm => arm.IsEmpty));
            Assert.Equal("The word is not allowed.", Answer(handler => provider.CheckTitleForCenzure("Badword Fists", handler)));
            Assert.Equal("0", Answer(handler => provider.SaveRequest(new Dictionary<string, string>
                { ["title"] = "Stone Fists", ["def_graphics"] = "crest2.png", ["def_icon"] = "icon2.png" }, handler)));
            entry = Load();
            Assert.Equal((TownHallEntryState)1, entry.State);
            // The saved def_graphics name comes back under clandeficons/, and the icon linked to
            // the selected crest is the selected icon.
            Assert.Equal("clandeficons/crest2.png", entry.GetSelectedArm().Url);
            Assert.Equal(entry.GetSelectedIcon(), entry.GetLinkedImage(entry.GetSelectedArm()));

            string token = null;
            provider.GetLoadImageToken(root => token = root.Attribute("token").Value);
            RunUntil(() => token != null);
            var png = File.ReadAllBytes(Path.Combine(DataDir, "www", "files", "avatars", "hero.png"));
            // The token is good for one upload: the same bytes with the same token are refused the
            // second time, and the first upload becomes the selected custom crest.
            Assert.Equal("0", Answer(handler => provider.LoadImageToServer(true, token, png, handler, null)));
            Assert.Equal("The upload token is not valid.", Answer(handler => provider.LoadImageToServer(true, token, png, handler, null)));
            entry = Load();
            Assert.True(entry.GetSelectedArm().IsCustom);
            Assert.Equal("clanimages/hero_arms.png", entry.GetSelectedArm().Url);

            // Sending with no fields is accepted, moves the entry to state 2 and leaves the player
            // with 500 coins.
            Assert.Equal("0", Answer(handler => provider.SendRequest(new Dictionary<string, string>(), handler)));
            Assert.Equal((TownHallEntryState)2, Load().State);
            Assert.Equal(500, Coins());
        }
    }
}

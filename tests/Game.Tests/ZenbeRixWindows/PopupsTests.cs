/*
 * Checks the popup messages that arrive with the chat poll: Arrives appends a message to
 * chat/messages.xml, and the tests read the overlay's popups by path. The first test queues a
 * level-up, a lottery and a drop message, plus one that is not a popup, and expects them one at a
 * time in that order. The second rolls the lottery until the crystals fall below its cost. The
 * third removes the buttons from the round's reply and expects the old ones to stay.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.PlayerData;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.ZenbeRixWindows
{
    public class PopupsTests : LoginTest
    {
        private const string Overlay = "UI/overlayContainer/";
        private const string Lottery = Overlay + "LotteryPopup(Clone)/";
        private const string YesNo = Overlay + "YesNoWindow(Clone)/";

        /// <summary>
        /// A lottery message whose Roll button posts to xml/popups.php at a cost of 5 and whose
        /// Close button has no action; two tests share it.
        /// </summary>
        private const string LotteryMessage = "<message id=\"102\" type=\"6\" type_window=\"lottery\" time=\"2\"><title>Lottery</title><text></text>" +
            "<arts_get><art id=\"1001\" count=\"1\"/></arts_get><arts><art id=\"1005\" count=\"1\"/><art id=\"1007\" count=\"1\"/></arts>" +
            "<buttons><button><lable>Roll</lable><action>xml/popups.php?mode=roll</action><cost count=\"5\"/></button>" +
            "<button><lable>Close</lable><action></action></button></buttons></message>";

        /// <summary>A message the chat line's next poll brings (kept in the stand-in's chat line).</summary>
        private void Arrives(string xml)
        {
            // The file is loaded and saved whole, so messages already in it stay and the new one
            // comes last.
            var file = Path.Combine(DataDir, "chat", "messages.xml");
            var messages = XDocument.Load(file);
            messages.Root.Add(XElement.Parse(xml));
            messages.Save(file);
        }

        /// <summary>
        /// Keeps only the non-empty texts, so empty labels under a popup do not shift the expected
        /// arrays.
        /// </summary>
        private static string[] Texts(string path) => EngineLoop.FindPath(path).GetComponentsInChildren<TextMeshProUGUI>()
            .Select(text => text.text).Where(text => !string.IsNullOrEmpty(text)).ToArray();

        private static bool Open(string popup) => EngineLoop.FindPath(Overlay + popup + "(Clone)") != null;

        /// <summary>
        /// True while the UI blocker catches clicks; the lottery test waits for it to clear before
        /// the next roll.
        /// </summary>
        private static bool Blocked() => EngineLoop.FindPath("UiBlocker/blockerCanvasGroup").GetComponent<CanvasGroup>().blocksRaycasts;

        private static decimal Crystals() => Ask<ICurrentPlayerModelProvider>().GetPlayerModel().PremiumMoney;

        [Fact]
        public void ThePopupMessagesShowOneAtATimeWithTheirContentsAndButtons()
        {
            StartAndSignIn();
            Arrives("<message id=\"101\" type=\"6\" type_window=\"levelup\" time=\"1\"><title>Level up!</title><text>&lt;p&gt;You reached level 6.&lt;/p&gt;</text>" +
                    "<buttons><button><lable>Take the reward</lable><action>xml/popups.php?mode=reward&amp;coins=100</action></button></buttons></message>");
            Arrives(LotteryMessage);
            Arrives("<message id=\"103\" type=\"6\" type_window=\"drop\" time=\"3\"><title>Loot</title><text></text><arts><art id=\"1005\" count=\"3\"/></arts>" +
                    "<arts_del><art id=\"1001\" count=\"1\"/></arts_del><money count=\"1234567\"/><money_real count=\"250\"/>" +
                    "<buttons><button><lable>OK</lable><action></action></button></buttons></message>");
            Arrives("<message id=\"104\" type=\"1\" time=\"4\"><text>Not a popup.</text></message>");
            RunUntil(() => Open("HTMLPopup"));
            // Five more frames give the later popups time to open, which shows that they wait for
            // the first one to close.
            Frames(5);
            Assert.False(Open("LotteryPopup") || Open("DropPopup"));
            // The title shows twice, and the escaped HTML text arrives as rich text with colour
            // and size tags.
            Assert.Equal(new[] { "Level up!", "Level up!", "<color=#000000><size=14>You reached level 6.", "Take the reward" }, Texts(Overlay + "HTMLPopup(Clone)"));
            Assert.True(EngineLoop.FindPath(Overlay + "HTMLPopup(Clone)/levelDecor").activeSelf);

            // The reward is taken, the player's data reloaded, and the next popup shows.
            Command($"click {Overlay}HTMLPopup(Clone)/buttonsGroup/PopupButton(Clone)/button");
            RunUntil(() => Open("LotteryPopup") && Ask<ICurrentPlayerModelProvider>().GetPlayerModel().CoinsTotal == 1600);
            Assert.False(Open("HTMLPopup"));
            RunUntil(() => Texts(Lottery + "GettedItem").Contains("Iron sword"));
            Assert.Equal(new[] { "Ruby", "Rune of fire" }, new[] { "Item1", "Item2" }.SelectMany(item => Texts(Lottery + item)));
            // The lottery's two arts fill Item1 and Item2, and the third place stays hidden.
            Assert.False(EngineLoop.FindPath(Lottery + "Item3").activeSelf);

            Command($"click {Lottery}ButtonClose");
            RunUntil(() => Open("DropPopup") && EngineLoop.FindPath(Overlay + "DropPopup(Clone)/addItemContent/Item(Clone)") != null);
            Assert.Equal(new[] { "Iron sword" }, Texts(Overlay + "DropPopup(Clone)/delItemContent"));
            Assert.Equal(new[] { "Ruby", "3" }, Texts(Overlay + "DropPopup(Clone)/addItemContent"));
            // The money count 1234567 shows as 123, 45 and 67, and money_real 250 shows as 2.5.
            Assert.Equal(new[] { "123", "45", "67", "2.5" }, Texts(Overlay + "DropPopup(Clone)/moneyContent"));

            Command($"click {Overlay}DropPopup(Clone)/buttonsGroup/PopupButton(Clone)/button");
            Assert.False(Open("DropPopup"));
        }

        [Fact]
        public void TheLotteryRollsForItsCostUntilTheCrystalsRunOutThenOffersADeposit()
        {
            StartAndSignIn();
            Arrives(LotteryMessage);
            RunUntil(() => Open("LotteryPopup") && Texts(Lottery + "GettedItem").Contains("Iron sword"));

            Command($"click {Lottery}ButtonBuy");
            // Each roll costs 5 crystals: 7.5 are left after the first and 2.5 after the second,
            // and the new round's buttons relabel the roll as Roll again.
            RunUntil(() => Texts(Lottery + "GettedItem").Contains("Steel dagger") && Crystals() == 7.5m);
            Assert.Equal(new[] { "Iron sword", "Ruby", "2" }, new[] { "Item1", "Item2" }.SelectMany(item => Texts(Lottery + item)));
            Assert.Equal("Roll again", Texts(Lottery + "ButtonBuyLabel").Single());

            Command($"click {Lottery}ButtonBuy");
            RunUntil(() => Crystals() == 2.5m && !Blocked());

            // Fewer crystals than the cost: the roll is not sent, the deposit leads to the payments.
            var logs = new List<string>();
            // The log handler is added before the click so that the message written after choosing
            // yes is caught.
            Application.logMessageReceived += (text, _, _) => logs.Add(text);
            Command($"click {Lottery}ButtonBuy");
            Assert.Contains("You have not enough crystals.", Texts(YesNo.TrimEnd('/')));
            Command($"click {YesNo}yesButton");
            Assert.Contains(logs, log => log.Contains("Payments"));
            // Only the two paid rolls reached xml/popups.php; the third, short of the cost of 5,
            // was never sent.
            Assert.Equal(2, Server.Requests.Count(request => request.Path == "xml/popups.php"));
        }

        [Fact]
        public void ALotteryRoundWithoutButtonsKeepsTheButtonsItHad()
        {
            // Removes the buttons element from the round's reply before the program starts.
            var round = Path.Combine(DataDir, "popups", "lottery.xml");
            var answer = XDocument.Load(round);
            answer.Root.Element("buttons").Remove();
            answer.Save(round);
            StartAndSignIn();
            Arrives(LotteryMessage);
            RunUntil(() => Open("LotteryPopup") && Texts(Lottery + "GettedItem").Contains("Iron sword"));

            Command($"click {Lottery}ButtonBuy");
            RunUntil(() => Texts(Lottery + "GettedItem").Contains("Steel dagger") && !Blocked());
            Assert.Equal("Roll", Texts(Lottery + "ButtonBuyLabel").Single());
        }
    }
}

/*
 * Drives the running program through trades with another player while signed in as hero, and
 * checks both the on-screen windows and the XML files left under DataDir. Each test signs in
 * through SignedIn. It then opens the trade in one of two ways: from the players list's context
 * menu, or by clicking the link in a system chat message through Accept. After that it clicks
 * objects by their scene path with Command and waits with RunUntil until the UI reaches the state
 * it expects. Every lookup path is built from the three path constants. The outcome is checked in
 * the trade, items and players files once the trade window is gone.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Game.Tests.Items;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using Button = UnityEngine.UI.Button;
using VelroLix;
using VelroLix.Chat;
using Xunit;

namespace Game.Tests.Chat
{
    /// <summary>
    /// The deals of 007 from the start, signed in as hero: the trade invited from the chat's menu or accepted from a
    /// chat message, its items, money, readiness, confirmation and cancellation, and the drilling.
    /// </summary>
    public class TradeTests : ItemsTest
    {
        /// <summary>
        /// Root of the chat-and-players panel. It ends in a slash so that tab and list paths can be
        /// appended directly.
        /// </summary>
        private const string Panel = "UI/chatContainer/ChatAndListOfPlayers(Clone)/";
        /// <summary>
        /// Ends in a slash so that child paths can be appended; TrimEnd('/') turns it back into the
        /// window's own path, which the tests use to see that the window has closed.
        /// </summary>
        private const string Trade = "UI/regularContainer/Trade(Clone)/";
        /// <summary>
        /// Also the default for Accept's dialog parameter; passing any other value there makes
        /// Accept stop before this dialog.
        /// </summary>
        private const string Dialog = "UI/overlayContainer/TradeInvite(Clone)/";

        /// <summary>
        /// Waits until the chat actions are bound, the hero id is 1001 and the common users list is
        /// filled, because the tests look up players and messages in these lists right away.
        /// </summary>
        private void SignedIn()
        {
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => Boot.ChatValues.ChatActs.Value != null && Boot.ChatValues.HeroId.Value == 1001
                && Boot.ChatValues.CommonUsers.Value.Count > 0);
        }

        /// <summary>
        /// Gives null instead of throwing when nothing sits at the path, so RunUntil conditions can
        /// call it before the object exists.
        /// </summary>
        private static string Text(string path) => EngineLoop.FindPath(path)?.GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// False both when the object is missing and when it is inactive; the == true turns the
        /// nullable result into a plain bool.
        /// </summary>
        private static bool Active(string path) => EngineLoop.FindPath(path)?.activeInHierarchy == true;

        /// <summary>Clicks the invitation of the chat message with the words (its first link).</summary>
        private void Accept(string words, string dialog = Dialog)
        {
            // The invitation arrives as a system message, so the system tab is selected to make
            // its view active.
            Command($"click {Panel}Chat/SystemTab");
            RunUntil(() => Object.FindObjectsOfType<ChatMessageView>().Any(v => v.gameObject.activeInHierarchy && v.Text.text.Contains(words)));
            // Single throws if more than one active message contains the words, so the words must
            // pick out exactly one visible message.
            var view = Object.FindObjectsOfType<ChatMessageView>().Single(v => v.gameObject.activeInHierarchy && v.Text.text.Contains(words));
            // Gives this view a name of its own, so the path built from it leads to this message
            // and not to a sibling clone with the same name; the player row and menu item below
            // are renamed for the same reason.
            view.name = "Invitation";
            Command($"click {EngineLoop.PathOf(view.Text.transform)} 0");
            // The value is only compared here and never used as a path: the drilling test passes
            // "yes/no" and handles the window that opens itself.
            if (dialog != Dialog) return;
            RunUntil(() => Active(Dialog + "_executeButton"));
            Assert.Equal("Accept the invitation?", Text(Dialog + "_text"));
            Command($"click {Dialog}_executeButton");
        }

        [Fact]
        public void AnInvitationFromTheMenuWaitsForThePartnerAndItsCancelEndsIt()
        {
            SignedIn();
            // Single fails unless exactly one row in the players list has the nick Gorm.
            var gorm = EngineLoop.FindPath(Panel + "Players/Users").GetComponentsInChildren<ListOfPlayersRow>().Single(r => r.User.Nick == "Gorm");
            gorm.name = "Gorm";
            // Clicking the nick opens the chat context menu; its items appear a few frames later,
            // hence the wait.
            Command($"click {EngineLoop.PathOf(gorm.transform)}/_name");
            RunUntil(() => Object.FindObjectsOfType<ChatContextMenuItem>().Any(i => i.gameObject.activeInHierarchy));
            // Several menu items can be active at once, so the item is picked by its label.
            var invite = Object.FindObjectsOfType<ChatContextMenuItem>().Single(i => i.gameObject.activeInHierarchy && i.GetComponentInChildren<TextMeshProUGUI>().text == "Invite to trade");
            invite.name = "invite";
            Command($"click {EngineLoop.PathOf(invite.transform)}/_button");
            RunUntil(() => Active(Dialog + "_executeButton"));
            // When the trade is invited from the menu, the dialog shows the partner's nick instead
            // of a question.
            Assert.Equal("Gorm", Text(Dialog + "_text"));
            Command($"click {Dialog}_executeButton");

            // Until the partner answers, only the waiting view shows; the trading view stays
            // hidden.
            RunUntil(() => Active(Trade + "presenter/_waitingForOpponentView"));
            Assert.False(Active(Trade + "presenter/_tradelikingView"));
            Command($"click {Trade}presenter/cancelWaiting");
            RunUntil(() => EngineLoop.FindPath(Trade.TrimEnd('/')) == null);
            // A trade cancelled while waiting leaves no trade file for hero.
            Assert.False(File.Exists(Path.Combine(DataDir, "trade", "hero.xml")));
        }

        [Fact]
        public void AnAcceptedTradeTakesItemsAndMoneyBothWaysOnceBothAreReady()
        {
            SignedIn();
            Accept("invites you to trade");
            // Waits for the partner's offer as well as the trading view, since the item list fills
            // after the view appears.
            RunUntil(() => Active(Trade + "presenter/_tradelikingView") && Titles(Trade + "NotWeItems/_itemsContainer").Contains("Bronze shield"));
            // The partner's money is shown split into silver and copper fields.
            Assert.Equal(("Gorm", "1", "50"), (Text(Trade + "NotWeItems/_nickname"), Text(Trade + "theirMoney/silver"), Text(Trade + "theirMoney/copper")));
            var inventory = Trade + "Inventory/light/itemsContainer";
            RunUntil(() => Titles(inventory).Contains("Iron sword"));

            // An item of one goes over at once; one of a stack after the amount picker; a click on ours takes it back.
            Command($"click {ItemPath(inventory, "Iron sword")}/contextButton");
            RunUntil(() => Titles(Trade + "WeItems/_itemsContainer").Contains("Iron sword") && !Titles(inventory).Contains("Iron sword"));
            Command($"click {ItemPath(inventory, "Healing potion")}/contextButton");
            // A stack opens the amount picker first; pressing OK accepts its preset amount.
            RunUntil(() => Active(Trade + "ItemsAmountPicker(Clone)/_okButton"));
            Command($"click {Trade}ItemsAmountPicker(Clone)/_okButton");
            RunUntil(() => Titles(Trade + "WeItems/_itemsContainer").Contains("Healing potion"));
            Command($"click {ItemPath(Trade + "WeItems/_itemsContainer", "Iron sword")}/contextButton");
            RunUntil(() => !Titles(Trade + "WeItems/_itemsContainer").Contains("Iron sword") && Titles(inventory).Contains("Iron sword"));

            // Fifty copper from our purse, then ready; the partner is ready, so confirming ends the trade.
            Command($"click {Trade}presenter/_moneyButton");
            RunUntil(() => Active(Trade + "MoneyPicker(Clone)/_okButton"));
            Command($"type {Trade}MoneyPicker(Clone)/_copper/_inputField 50");
            Command($"click {Trade}MoneyPicker(Clone)/_okButton");
            RunUntil(() => EngineLoop.FindPath(Trade + "MoneyPicker(Clone)") == null && Text(Trade + "ourMoney/copper") == "50");
            // Confirm stays disabled until this side has declared itself ready.
            Assert.False(EngineLoop.FindPath(Trade + "presenter/_confirmButton").GetComponent<Button>().interactable);
            Command($"click {Trade}presenter/_readyButton");
            // The partner is already ready, so our ready click alone is enough to enable confirm.
            RunUntil(() => EngineLoop.FindPath(Trade + "presenter/_confirmButton").GetComponent<Button>().interactable);
            Assert.Equal("Ready", Text(Trade + "presenter/_weAreReadyText"));
            Command($"click {Trade}presenter/_confirmButton");
            RunUntil(() => EngineLoop.FindPath(Trade.TrimEnd('/')) == null);

            // Read after the window closes, because the items file is written when the trade ends.
            var items = XDocument.Load(Path.Combine(DataDir, "items", "hero.xml")).Root.Descendants("item").ToList();
            Assert.Contains(items, item => (string)item.Element("title") == "Bronze shield");
            Assert.Equal("4", (string)items.Single(item => (string)item.Element("title") == "Healing potion").Attribute("amount"));
            // The players file keeps money as a single user_money value, whereas the window shows
            // silver and copper separately.
            Assert.Equal("1595", (string)XDocument.Load(Path.Combine(DataDir, "players", "hero.xml")).Root.Element("user_info").Element("user_money"));
        }

        [Fact]
        public void MoneyBeyondThePlayersPurseIsRefusedWithTheServersMessage()
        {
            SignedIn();
            Accept("invites you to trade");
            RunUntil(() => Active(Trade + "presenter/_tradelikingView"));
            Command($"click {Trade}presenter/_moneyButton");
            RunUntil(() => Active(Trade + "MoneyPicker(Clone)/_okButton"));
            // Only the silver field is filled here; this amount is more than hero's purse holds.
            Command($"type {Trade}MoneyPicker(Clone)/_silver/_inputField 20");
            Command($"click {Trade}MoneyPicker(Clone)/_okButton");
            RunUntil(() => Message("You do not have enough money."));
            // The refused amount is not written into the trade file.
            Assert.DoesNotContain("money=\"2000\"", File.ReadAllText(Path.Combine(DataDir, "trade", "hero.xml")));
        }

        [Fact]
        public void AnAcceptedDrillingShowsThePartnersItemAndPaysTheDrillerOnConfirm()
        {
            // Local to this test, because only drilling uses this window.
            const string Drilling = "UI/regularContainer/Drilling(Clone)/";
            SignedIn();
            // With "yes/no", Accept stops after clicking the link, because a drilling request
            // opens a YesNoWindow instead of the trade invitation dialog.
            Accept("asks you to drill", "yes/no");
            RunUntil(() => Active("UI/overlayContainer/YesNoWindow(Clone)/yesButton"));
            Command("click UI/overlayContainer/YesNoWindow(Clone)/yesButton");
            RunUntil(() => Active(Drilling + "content") && Titles(Drilling + "presenter/_drilledItemRect").Contains("Steel helmet"));
            // Hero drills as the contractor and Gorm is the client; the fee appears in the silver
            // field.
            Assert.Equal(("hero", "Gorm", "5"), (Text(Drilling + "presenter/_contractorNickText"), Text(Drilling + "presenter/_clientNickText"),
                Text(Drilling + "Money/silver")));
            // The client pays; the driller, once both are ready, confirms.
            Assert.False(EngineLoop.FindPath(Drilling + "presenter/_moneyButton").GetComponent<Button>().interactable);
            // Like the money button, confirm starts disabled for the driller.
            Assert.False(EngineLoop.FindPath(Drilling + "presenter/_confirmButton").GetComponent<Button>().interactable);
            Command($"click {Drilling}presenter/_readyButton");
            RunUntil(() => EngineLoop.FindPath(Drilling + "presenter/_confirmButton").GetComponent<Button>().interactable);
            Command($"click {Drilling}presenter/_confirmButton");
            RunUntil(() => EngineLoop.FindPath(Drilling.TrimEnd('/')) == null);
            // The driller's money is read from the players file once the window has closed.
            Assert.Equal("2000", (string)XDocument.Load(Path.Combine(DataDir, "players", "hero.xml")).Root.Element("user_info").Element("user_money"));
        }
    }
}

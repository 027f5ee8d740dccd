/*
 * Checks the chat panel's views, signed in as hero, through console commands that click or type on
 * hierarchy paths. Message views, menu items and list rows share template names, so the helpers
 * rename the one they need to something unique (its instance id, the item's title, the nick)
 * before taking its path; otherwise a path could not point to that one object. Pick waits out the
 * context menu's guard after closing, clicks, waits for the menu, then clicks the item. Results
 * are read from the views' TextMeshPro texts and from the files under DataDir, the server's
 * requests, Application.ExternalCalls and OpenedUrls, and PlayerPrefs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Game.Tests.Items;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using VelroLix;
using VelroLix.Chat;
using Xunit;

namespace Game.Tests.Chat
{
    /// <summary>
    /// The chat panel's views (007) from the start, signed in as hero: the input line, the channels' tabs and lists,
    /// their settings, the links in the messages, the players lists and the context menu, driven by the console's
    /// commands.
    /// </summary>
    public class ChatViewsTests : ItemsTest
    {
        /// <summary>
        /// Every relative path the tests pass to Shows, RowPath and Rows is under this panel root.
        /// </summary>
        private const string Panel = "UI/chatContainer/ChatAndListOfPlayers(Clone)/";
        /// <summary>
        /// The item info window's title, read to tell which item a link opened.
        /// </summary>
        private const string Info = "UI/regularContainer/ItemInfo(Clone)/bindings/titleTextField";

        private void SignedIn()
        {
            StartProgram();
            SignIn("hero", "hero123");
            // The clans' names too: a message naming a clan cannot be shown without them.
            RunUntil(() => Boot.ChatValues.ChatActs.Value != null && Boot.ChatValues.HeroId.Value == 1001 && Boot.ChatValues.Clans.Value != null
                && Shows("Chat/CommonMessages", "Hail, travellers!"));
        }

        /// <summary>Whether a text under the path shows the words.</summary>
        private static bool Shows(string path, string words) =>
            EngineLoop.FindPath(Panel + path)?.GetComponentsInChildren<TextMeshProUGUI>().Any(text => text.text.Contains(words)) == true;

        /// <summary>The path of the shown message with the words (the message views all bear the template's name, so it is named after its id first).</summary>
        private static string MessagePath(string words)
        {
            // Single throws unless exactly one shown message contains the words, so the words have
            // to be unique among the messages on screen.
            var view = Object.FindObjectsOfType<ChatMessageView>().Single(v => v.gameObject.activeInHierarchy && v.Text.text.Contains(words));
            // Renaming to a unique name lets PathOf return a path that FindPath resolves to this
            // view alone.
            view.name = "Message" + view.GetInstanceID();
            // The path points to the text, since link clicks add a link index or link id after it.
            return EngineLoop.PathOf(view.Text.transform);
        }

        /// <summary>The path of the button of the context menu's item with the title.</summary>
        private static string MenuItem(string title)
        {
            // Same renaming as MessagePath, by title; only items of an open menu are considered.
            var item = Object.FindObjectsOfType<ChatContextMenuItem>().Single(i => i.gameObject.activeInHierarchy
                && i.GetComponentInChildren<TextMeshProUGUI>().text == title);
            item.name = title;
            return EngineLoop.PathOf(item.transform) + "/_button";
        }

        /// <summary>The path of the players list's row of the nick.</summary>
        private static string RowPath(string list, string nick)
        {
            // Only rows whose objects are active are searched, and Single requires the nick to
            // appear once in the list.
            var row = EngineLoop.FindPath(Panel + "Players/" + list).GetComponentsInChildren<ListOfPlayersRow>().Single(r => r.User.Nick == nick);
            row.name = nick;
            return EngineLoop.PathOf(row.transform);
        }

        /// <summary>Clicks at the path (a players list's row, a name link) and, once the context menu opens, its item with the title.</summary>
        private void Pick(string click, string item)
        {
            System.Threading.Thread.Sleep(60); // the menu takes no click within 50 ms of its closing
            Command($"click {click}");
            // The item is looked up only once some menu item is active, because MenuItem searches
            // active items only.
            RunUntil(() => Object.FindObjectsOfType<ChatContextMenuItem>().Any(i => i.gameObject.activeInHierarchy));
            Command($"click {MenuItem(item)}");
        }

        private static string[] Rows(string list) =>
            EngineLoop.FindPath(Panel + "Players/" + list).GetComponentsInChildren<ListOfPlayersRow>(true).Where(r => r.User != null).Select(r => r.User.Nick).ToArray();

        [Fact]
        public void MessagesArriveAndTheInputLineSendsTheHerosOneButNotAnEmptyOne()
        {
            SignedIn();
            Command($"type {Panel}Chat/_inputField Well met, all");
            // Typing alone sends the line; the message comes back under hero's name.
            RunUntil(() => Shows("Chat/CommonMessages", "Well met, all") && Shows("Chat/CommonMessages", ">hero<"));
            // After sending, the input is cleared.
            Assert.Equal("", EngineLoop.FindPath(Panel + "Chat/_inputField").GetComponent<TMP_InputField>().text);
            // The server stored the sent line in messages.xml.
            Assert.Contains("Well met, all", File.ReadAllText(Path.Combine(DataDir, "chat", "messages.xml")));

            // The cooldown past, an empty line is not sent: the input stays open, as it does not while a line is sent.
            RunUntil(() => Boot.ChatValues.Timer(ChatChannel.Common).Value == 0f, 30);
            Command($"click {Panel}Chat/_enterButton");
            // Read straight after the click: an empty line leaves the input interactable.
            Assert.True(EngineLoop.FindPath(Panel + "Chat/_inputField").GetComponent<TMP_InputField>().interactable);
        }

        [Fact]
        public void ATabShowsItsChannelAndItsSettingsWindowChangesWhatItShows()
        {
            SignedIn();
            Command($"click {Panel}Chat/TradeTab");
            // The tab switches the current channel synchronously.
            Assert.Equal(ChatChannel.Trade, Boot.ChatValues.CurrentChannel.Value);
            Assert.False(EngineLoop.FindPath(Panel + "Chat/CommonMessages").activeSelf);
            // The Trade list does not show the common greeting until the settings include Common.
            Assert.False(Shows("Chat/TradeMessages", "Hail, travellers!"));

            Command($"click {Panel}Chat/SettingsButton");
            Assert.Equal("Settings of the channel \"Trade\"", EngineLoop.FindPath(Panel + "ChannelSettings/_captionText").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Common", EngineLoop.FindPath(Panel + "ChannelSettings/Toggle0/label").GetComponent<TextMeshProUGUI>().text);
            Command($"click {Panel}ChannelSettings/Toggle0");
            // The toggle changes what the list shows at once, before apply.
            Assert.True(Shows("Chat/TradeMessages", "Hail, travellers!"));
            Command($"click {Panel}ChannelSettings/_applyButton");
            // Apply closes the settings view and stores the settings in PlayerPrefs.
            Assert.False(EngineLoop.FindPath(Panel + "ChannelSettings/_view").activeSelf);
            Assert.Contains("\"Filter\":3", PlayerPrefs.GetString("chat-channelsSettings"));
        }

        [Fact]
        public void APlayersLinkOpensTheMenuWhoseItemsChangeTheFriendsAndIgnoreListsTheListsShow()
        {
            SignedIn();
            Command($"click {Panel}Chat/SystemTab");
            RunUntil(() => Shows("Chat/SystemMessages", "waves to you"));
            // The words after the path name the link clicked, here by its id.
            Command($"click {MessagePath("waves to you")} user|1003|15");
            RunUntil(() => Object.FindObjectsOfType<ChatContextMenuItem>().Any(i => i.gameObject.activeInHierarchy));
            Command($"click {MenuItem("Add to friends")}");
            Command($"click {Panel}Players/Tabs/FriendsTab");
            // The friends list shows Gorm once the server has accepted the addition.
            RunUntil(() => Rows("Friends").SequenceEqual(new[] { "Gorm" }));

            // From the friends list's row: remove the friend, then ignore him and stop ignoring him.
            void Menu(string list, string item) => Pick($"{RowPath(list, "Gorm")}/_name", item);
            Menu("Friends", "Remove from friends");
            RunUntil(() => Rows("Friends").Length == 0);
            Command($"click {Panel}Players/Tabs/UsersTab");
            Menu("Users", "Ignore");
            RunUntil(() => Rows("Ignore").SequenceEqual(new[] { "Gorm" }));
            Menu("Users", "Stop ignoring");
            RunUntil(() => Rows("Ignore").Length == 0);

            // The server's actions: the profile, and the drilling invitation after the yes/no window's yes.
            Menu("Users", "Info");
            // Info does not open a window here; it makes an external call that includes Gorm's
            // nick.
            Assert.Contains(Application.ExternalCalls, call => call.Contains("/userinfo.php?nick=Gorm"));
            Menu("Users", "Invite to drilling");
            // The drilling invitation goes out only after the yes/no window's yes.
            RunUntil(() => EngineLoop.FindPath("UI/overlayContainer/YesNoWindow(Clone)") != null);
            Command("click UI/overlayContainer/YesNoWindow(Clone)/yesButton");
            RunUntil(() => Shown("MessageDisplay") == "Gorm is invited to a drilling deal.");
        }

        [Fact]
        public void APlayersNameLinkOpensTheMenuWhoseProfileItemShowsHisProfile()
        {
            SignedIn();
            // This name link gives the nick instead of an id.
            Pick($"{MessagePath("Hail, travellers!")} user|Gorm", "Profile");
            const string profile = "UI/regularContainer/CharacterInfoFromIButton(Clone)/";
            // As with the chat's info action, the profile opens with its right group hidden until
            // activateRightButton is clicked.
            RunUntil(() => EngineLoop.FindPath(profile + "activateRightButton")?.activeInHierarchy == true);
            Command($"click {profile}activateRightButton");
            RunUntil(() => EngineLoop.Dump().Contains(profile + "rightGroup/profile/_mainController/_personalDataController/_nameController/_viewViewGo/_viewController/_text  \"Gorm the Wanderer\""));
        }

        [Fact]
        public void TheMenusClanItemsOpenTheClanWindowWhoseOkPostsTheInviteOrTheDismissal()
        {
            SignedIn();
            const string window = "UI/overlayContainer/ClanActions(Clone)/bindings/";
            Pick($"{RowPath("Users", "Gorm")}/_name", "Invite to the clan");
            RunUntil(() => EngineLoop.Dump().Contains(window + "inviteTitle  \"Invite to the clan:\"") && EngineLoop.Dump().Contains(window + "nicknameTextField  \"Gorm\""));
            Command($"click {window}commitButton");
            RunUntil(() => Message("Gorm is invited to the clan."));
            // The server recorded the invitation in the clan's file.
            Assert.Contains("<invite nick=\"Gorm\" />", File.ReadAllText(Path.Combine(DataDir, "clans", "7.xml")));

            // Gorm is no member of the hero's clan: the dismissal answers the server's error.
            Pick($"{RowPath("Users", "Gorm")}/_name", "Dismiss from the clan");
            RunUntil(() => EngineLoop.Dump().Contains(window + "dismissTitle  \"Dismiss from the clan:\""));
            Command($"click {window}commitButton");
            RunUntil(() => Message("There is no such member."));
        }

        [Fact]
        public void TheMenusProposalAndSealItemsOpenTheirWindowsForThePlayer()
        {
            SignedIn();
            Pick($"{RowPath("Users", "Gorm")}/_name", "Propose");
            // Each window opens with Gorm filled in as the other player.
            RunUntil(() => EngineLoop.Dump().Contains("UI/regularContainer/Marriage(Clone)/instance/bindings/visualRoot/nickname1Field  \"Gorm\""));
            Pick($"{RowPath("Users", "Gorm")}/_name", "Impose a seal");
            RunUntil(() => EngineLoop.Dump().Contains("targetPlayerNameInput  input=\"Gorm\""));
        }

        [Fact]
        public void GormsMenuFromHisRowAndFromHisNameLinkStaysOpenUntilTheNextClick()
        {
            SignedIn();
            static bool Open() => Object.FindObjectsOfType<ChatContextMenuItem>().Any(i => i.gameObject.activeInHierarchy);
            Command($"click {RowPath("Users", "Gorm")}/_name");
            RunUntil(Open);
            // Thirty frames on, the menu is still open: it does not close by itself.
            Frames(30);
            Assert.True(Open());
            Command($"click {Panel}Chat/SystemTab");
            // A click elsewhere closes it.
            RunUntil(() => !Open());

            System.Threading.Thread.Sleep(60); // the menu takes no click within 50 ms of its closing
            RunUntil(() => Shows("Chat/SystemMessages", "waves to you"));
            Command($"click {MessagePath("waves to you")} user|1003|15");
            // Opened from a name link, the menu behaves the same way.
            RunUntil(Open);
            Frames(30);
            Assert.True(Open());
        }

        [Fact]
        public void TheSmilesButtonOpensThePickerWhichWaitsAndTheSmilePickedGoesIntoTheInput()
        {
            SignedIn();
            const string smiles = Panel + "Chat/SmilesWindow";
            var input = EngineLoop.FindPath(Panel + "Chat/_inputField").GetComponent<TMP_InputField>();
            Command($"click {Panel}Chat/_smilesButton");
            RunUntil(() => EngineLoop.FindPath(smiles + "/smileContent/SmileItem(Clone)")?.activeInHierarchy == true);
            Frames(5);
            // The picker stays open a few frames after loading, with the input still empty.
            Assert.True(EngineLoop.FindPath(smiles).activeInHierarchy);
            Assert.Equal("", input.text);

            Command($"click {smiles}/smileContent/SmileItem(Clone)/toggle");
            // The picked smile's code goes into the input and the picker closes.
            Assert.Equal(":smile:", input.text);
            Assert.False(EngineLoop.FindPath(smiles).activeInHierarchy);
        }

        [Fact]
        public void EachKindOfLinkInAMessageDoesItsJob()
        {
            SignedIn();
            Command($"click {Panel}Chat/SystemTab");
            RunUntil(() => Shows("Chat/SystemMessages", "first."));
            // The message's clan and action links are turned into TextMeshPro link tags.
            Assert.True(Shows("Chat/SystemMessages", "The clan <link=clan|7>Iron Beards</link> invites you: <link=action|"));
            // Cleared so the counts below start from zero.
            Application.OpenedUrls.Clear();

            // An item of a player's (its id and owner) and one by its articule open the item's info (while the pointer rests on the link).
            var message = MessagePath("Gorm shows");
            Command($"click {message} 0");
            RunUntil(() => EngineLoop.FindPath(Info)?.GetComponent<TextMeshProUGUI>().text == "Iron sword");
            // The item id may be sent in the query or in the form, so both are checked.
            Assert.Contains(Server.Requests, r => r.Path == "xml/itemxml.php" && (r.Query.GetValueOrDefault("item") ?? r.Form.GetValueOrDefault("item")) == "101");
            Command($"click {message} 1");
            RunUntil(() => EngineLoop.FindPath(Info)?.GetComponent<TextMeshProUGUI>().text == "Ruby");

            // A clan's page and an outer link open in the browser.
            Command($"click {MessagePath("The clan")} clan|7");
            RunUntil(() => Application.OpenedUrls.Count == 1);
            Assert.EndsWith("/claninfo.php?id=7", Application.OpenedUrls.Last());
            Command($"click {MessagePath("the rules")} 0");
            RunUntil(() => Application.OpenedUrls.Count == 2);
            // A link to the server's host opens its full URL.
            Assert.Equal(Server.Url + "rules.html", Application.OpenedUrls.Last());

            // An invitation's action asks first, then accepts it.
            foreach (var (words, accepted) in new[] { ("The clan", "hero clnact 7"), ("offers a seal", "hero pechatact 1003") })
            {
                // The clan's invitation action is the message's second link, index 1; the seal
                // offer's is its first.
                Command($"click {MessagePath(words)} {(words == "The clan" ? 1 : 0)}");
                RunUntil(() => EngineLoop.FindPath("UI/overlayContainer/YesNoWindow(Clone)") != null);
                Command("click UI/overlayContainer/YesNoWindow(Clone)/yesButton");
                // accepted.txt does not exist before the first acceptance, so its existence is
                // checked before it is read.
                RunUntil(() => File.Exists(Path.Combine(DataDir, "chat", "accepted.txt")) && File.ReadAllText(Path.Combine(DataDir, "chat", "accepted.txt")).Contains(accepted));
            }
        }

        [Fact]
        public void AChatMessageWithAJsActionReachesTheCommandsDispatcher()
        {
            SignedIn();
            var loads = Server.Requests.Count(r => r.Path == "xml/chatacts.php");
            var messages = XDocument.Load(Path.Combine(DataDir, "chat", "messages.xml"));
            // Adds a system message to messages.xml for the server to serve on the next poll; its
            // text is escaped jsaction markup.
            messages.Root.Add(XElement.Parse("<message id=\"50\" type=\"3\" channel=\"S\" time=\"1700000100\" to_me=\"0\" from_me=\"0\"><to/>"
                + "<text>&lt;jsaction|reloadChatActions&gt;</text></message>"));
            messages.Save(Path.Combine(DataDir, "chat", "messages.xml"));
            RunUntil(() => Server.Requests.Count(r => r.Path == "xml/chatacts.php") > loads, 20);
            // The JS action is carried out but not shown as text.
            Assert.False(Shows("Chat/SystemMessages", "jsaction"));
        }

        [Fact]
        public void ALinkWhoseStyleHasSpacesShowsInItsColourOpensItsPageAndTheNextMessageShowsPlain()
        {
            SignedIn();
            Command($"click {Panel}Chat/SystemTab");
            RunUntil(() => Shows("Chat/SystemMessages", "first."));
            var messages = XDocument.Load(Path.Combine(DataDir, "chat", "messages.xml"));
            // %HOST% in the href becomes the server's URL, as the click below shows.
            messages.Root.Add(XElement.Parse("<message id=\"50\" type=\"3\" channel=\"S\" time=\"1700000100\" to_me=\"0\" from_me=\"0\"><to/>"
                + "<text>Visit &lt;a href=\"%HOST%shop.html\" style=\"color: #ff0000; font-weight: bold\"&gt;the shop&lt;/a&gt; today.</text></message>"));
            messages.Root.Add(XElement.Parse("<message id=\"51\" type=\"3\" channel=\"S\" time=\"1700000101\" to_me=\"0\" from_me=\"0\"><to/>"
                + "<text>The shop opens at noon.</text></message>"));
            messages.Save(Path.Combine(DataDir, "chat", "messages.xml"));
            // Waiting for the second message also ensures the first is in.
            RunUntil(() => Shows("Chat/SystemMessages", "The shop opens at noon."), 20);
            // The style attribute, spaces included, becomes color and font-weight tags around the
            // link text.
            Assert.True(Shows("Chat/SystemMessages", "<color=#ff0000><font-weight=bold>the shop</font-weight></color></link> today."));
            // The next message's view holds none of the first message's text.
            Assert.DoesNotContain("Visit", Object.FindObjectsOfType<ChatMessageView>().Single(v => v.gameObject.activeInHierarchy && v.Text.text.Contains("The shop opens")).Text.text);

            Application.OpenedUrls.Clear();
            Command($"click {MessagePath("the shop")} 0");
            RunUntil(() => Application.OpenedUrls.Count == 1);
            Assert.Equal(Server.Url + "shop.html", Application.OpenedUrls.Last());
        }

        [Fact]
        public void APlayersListTabHeldThenDraggedTakesItsNewPlace()
        {
            SignedIn();
            var tabs = EngineLoop.FindPath(Panel + "Players/Tabs").transform;
            // Lists the tabs' names in sibling order, which is the order the drag changes.
            string Order() => string.Join(",", Enumerable.Range(0, tabs.childCount).Select(i => tabs.GetChild(i).name));
            Assert.Equal("UsersTab,AdvisorsTab,ModeratorsTab,DealersTab,ClanTab,FriendsTab,IgnoreTab", Order());

            // Pressed on the friends' tab and held for 1.5 s, it follows the pointer; let go at the third tab's place, it takes it.
            // (The stand-in lays no list out, the tabs share a place: the pointer's press and places are the test's.)
            UnityEngine.EventSystems.ExecuteEvents.Execute(EngineLoop.FindPath(Panel + "Players/Tabs/FriendsTab"),
                new UnityEngine.EventSystems.PointerEventData(null), UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
            // The pointer held still from the press; the 80 frames cover the hold time before the
            // tab starts to follow.
            Pointer(0, 0, held: true);
            Frames(80);
            // While dragged, the tab is moved to the last child.
            Assert.Equal("FriendsTab", tabs.GetChild(tabs.childCount - 1).name);
            // (0, -50) in the tabs' local space, turned into screen coordinates through the main
            // camera, is where the tab is dropped.
            var third = Camera.main.WorldToScreenPoint(tabs.TransformPoint(new Vector3(0, -50)));
            Pointer(third.x, third.y, held: true);
            Frames(2);
            // Releasing inserts the tab at index 2 and shifts the ones after it down by one.
            Pointer(third.x, third.y, held: false);
            Frames(2);
            Assert.Equal("UsersTab,AdvisorsTab,FriendsTab,ModeratorsTab,DealersTab,ClanTab,IgnoreTab", Order());
        }
    }
}

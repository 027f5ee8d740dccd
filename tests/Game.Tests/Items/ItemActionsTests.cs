/*
 * Works the item actions popup from the inventory: putting an item on and taking it off, trashing
 * part of a stack, acting on an item the server no longer has, and repeating an action several
 * times. Each test opens the popup through an item's customActionsButton, waits for elements by
 * path, clicks, and then checks both the UI and the player's items XML under DataDir. The Items
 * property reloads that file on every read.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Items
{
    public class ItemActionsTests : ItemsTest
    {
        /// <summary>
        /// Path of the popup's clone under the overlay; its controls are reached by appending child
        /// names.
        /// </summary>
        private const string Popup = "UI/overlayContainer/ItemCustomActions(Clone)/";

        /// <summary>
        /// Loads the file afresh on each access, so checks see what the server wrote after an
        /// action.
        /// </summary>
        private XElement Items => XDocument.Load(Path.Combine(DataDir, "items", "hero.xml")).Root;

        [Fact]
        public void ThePopupPutsAnItemOnAndTakesItOffSigningEachRequest()
        {
            OpenInventory();
            Command($"click {ItemPath(Inventory + "itemsContainer", "Iron sword")}/customActionsButton");
            // Waits until the context button holder is active. For the sword in the backpack the
            // label reads Put on, and the trash button is shown as well.
            RunUntil(() => EngineLoop.FindPath(Popup + "contextButtonHolder")?.activeSelf == true);
            Assert.Equal("Put on", EngineLoop.FindPath(Popup + "contextButtonLabel").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(EngineLoop.FindPath(Popup + "trashButtonHolder").activeSelf);

            Command($"click {Popup}contextButton");
            // Putting on moves the sword from the backpack list to the paperdoll, closes the popup
            // and records slot 9 in the file.
            RunUntil(() => Titles(Window + "Paperdoll/itemsContainer").Contains("Iron sword"));
            Assert.DoesNotContain("Iron sword", Titles());
            Assert.Null(EngineLoop.FindPath(Popup));
            Assert.Equal("9", (string)Items.Element("paperdoll").Elements("item").Single(i => (string)i.Element("title") == "Iron sword").Attribute("slot_num"));

            // Opened from the paperdoll, the same popup offers Take off, which returns the sword
            // to the backpack list and file.
            Command($"click {ItemPath(Window + "Paperdoll/itemsContainer", "Iron sword")}/customActionsButton");
            RunUntil(() => EngineLoop.FindPath(Popup + "contextButtonHolder")?.activeSelf == true);
            Assert.Equal("Take off", EngineLoop.FindPath(Popup + "contextButtonLabel").GetComponent<TMPro.TextMeshProUGUI>().text);
            Command($"click {Popup}contextButton");
            RunUntil(() => Titles().Contains("Iron sword"));
            Assert.DoesNotContain("Iron sword", Titles(Window + "Paperdoll/itemsContainer"));
            Assert.Contains(Items.Element("backpack").Elements("item"), i => (string)i.Element("title") == "Iron sword");
            // Every action.php request must carry a 32-character hash field in its form.
            Assert.All(Server.Requests.Where(r => r.Path == "action.php"), r => Assert.Equal(32, r.Form["hash"].Length));
        }

        [Fact]
        public void TrashingAsksHowManyAndTakesThemAway()
        {
            OpenInventory();
            Command($"click {ItemPath(Inventory + "itemsContainer", "Healing potion")}/customActionsButton");
            RunUntil(() => EngineLoop.FindPath(Popup + "trashButton") != null);
            // For the potion the context button holder is hidden, and only trashing and custom
            // actions are offered.
            Assert.False(EngineLoop.FindPath(Popup + "contextButtonHolder").activeSelf);
            Command($"click {Popup}trashButton");
            const string trashing = "UI/regularContainer/TrashItemWindow(Clone)/";
            RunUntil(() => EngineLoop.FindPath(trashing + "stepperGroup")?.activeSelf == true);
            // Two potions are trashed. The stack must then read 3, both in the list and in the
            // file's item 103, and the trash window must be closed.
            Command($"type {trashing}stepper/inputField 2");
            Command($"click {trashing}commitButton");
            RunUntil(() => ItemsIn(Inventory + "itemsContainer").Single(item => item.Model.Title == "Healing potion").Model.Amount == 3);
            Assert.Null(EngineLoop.FindPath(trashing));
            Assert.Equal("3", (string)Items.Element("backpack").Elements("item").Single(i => (string)i.Attribute("id") == "103").Attribute("amount"));
        }

        [Fact]
        public void AnItemTheServerNoLongerHasIsNotPutOnAndItsErrorShows()
        {
            OpenInventory();
            var file = Path.Combine(DataDir, "items", "hero.xml");
            var items = XDocument.Load(file);
            // Item 101, the sword, is removed from the file after the inventory has loaded, so the
            // client still lists it while the server no longer has it.
            items.Root.Element("backpack").Elements("item").Single(i => (string)i.Attribute("id") == "101").Remove();
            items.Save(file);
            Command($"click {ItemPath(Inventory + "itemsContainer", "Iron sword")}/customActionsButton");
            RunUntil(() => EngineLoop.FindPath(Popup + "contextButtonHolder")?.activeSelf == true);
            Command($"click {Popup}contextButton");
            // The server's error is shown, the sword stays in the backpack list and the paperdoll
            // keeps only Leather armour.
            RunUntil(() => ShowsMessage("There is no such item."));
            Assert.Contains("Iron sword", Titles());
            Assert.Equal(new[] { "Leather armour" }, Titles(Window + "Paperdoll/itemsContainer"));
        }

        [Fact]
        public void AnActionAllowedSeveralTimesAsksHowManyAndIsSentThatManyTimes()
        {
            OpenInventory();
            Command($"click {ItemPath(Inventory + "itemsContainer", "Healing potion")}/customActionsButton");
            // The potion's action row opens the multi-invoker, whose title must read Drink.
            RunUntil(() => EngineLoop.FindPath(Popup + "customButtonsContainer/ActionRow(Clone)/button") != null);
            Command($"click {Popup}customButtonsContainer/ActionRow(Clone)/button");
            const string invoker = "UI/regularContainer/ItemCustomActionMultiInvoker(Clone)/";
            RunUntil(() => EngineLoop.FindPath(invoker + "commitButton") != null);
            Assert.Equal("Drink", EngineLoop.FindPath(invoker + "titleField").GetComponent<TMPro.TextMeshProUGUI>().text);
            Command($"type {invoker}stepper/inputField 2");
            Command($"click {invoker}commitButton");
            RunUntil(() => ItemsIn(Inventory + "itemsContainer").Single(item => item.Model.Title == "Healing potion").Model.Amount == 3);
            // Typing 2 sends two drink requests, and the stack ends at 3.
            Assert.Equal(2, Server.Requests.Count(r => r.Path == "action.php" && r.Query["acode"] == "drink"));
        }
    }
}

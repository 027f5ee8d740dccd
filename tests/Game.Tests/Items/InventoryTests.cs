/*
 * Opens the inventory through the items test base and drives it by commands: typing a search,
 * toggling rarity and expiry filters, switching tabs, marking new items and dragging an item in
 * sort mode. Shown titles are read with Titles and compared in list order. Each filter is clicked
 * once to apply and again to remove, so the next check starts from the full backpack. The sort
 * test checks the server's request log for the saved order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Items
{
    public class InventoryTests : ItemsTest
    {
        [Fact]
        public void TheInventoryListsTheBackpackByTabFiltersItAndMarksNewItems()
        {
            OpenInventory();
            Assert.Equal(new[] { "Iron sword", "Leather cap", "Healing potion", "Artisan's kit", "Silver ring", "Fire axe" }, Titles());

            // The uppercase query AXE still finds Fire axe.
            Command($"type {Inventory}searchInput AXE");
            RunUntil(() => Titles().Length == 1);
            Assert.Equal("Fire axe", Titles().Single());
            Command($"click {Inventory}clearFiltersButton");
            Command($"click {Inventory}Rarity6");
            RunUntil(() => Titles().Length == 1);
            Assert.Equal("Artisan's kit", Titles().Single());
            Command($"click {Inventory}Rarity6");
            Command($"click {Inventory}expiryCheckbox");
            RunUntil(() => Titles().Length == 1);
            Assert.Equal("Leather cap", Titles().Single());
            Command($"click {Inventory}expiryCheckbox");

            Command($"click {Inventory}tabGroup/TabProfessionItems");
            RunUntil(() => Titles().Length == 3);
            Assert.Equal(new[] { "Ruby", "Rune of fire", "Star shards" }, Titles());
            Command($"click {Inventory}wholeInventoryFilter");
            RunUntil(() => Titles().Length == 13 - 1);

            // Marking is switched on before item 105 is reported as new. The mark must then show
            // on the profession tab but not the quest tab, and Ruby must be the only marked item
            // in the list.
            Ask<ISettings>().SetSetting(BoolSettings.MarkNewInventoryItems, true);
            Ask<INewInventoryItemsResponder>().RespondToNewInventoryItems(new() { 105 });
            Frames(1);
            Assert.True(EngineLoop.FindPath($"{Inventory}tabGroup/TabProfessionItems/newItemMark").activeSelf);
            Assert.False(EngineLoop.FindPath($"{Inventory}tabGroup/TabQuestItems/newItemMark").activeSelf);
            Assert.Equal(new[] { "Ruby" }, ItemsIn(Inventory + "itemsContainer").Where(item => item.Model.IsMarkedAsNew).Select(item => item.Model.Title));
        }

        [Fact]
        public void DraggingAnItemInSortModeSavesTheTabsNewOrder()
        {
            OpenInventory();
            var sword = ItemPath(Inventory + "itemsContainer", "Iron sword");
            var cap = ItemPath(Inventory + "itemsContainer", "Leather cap");
            Command($"click {Inventory}sortToggle");

            // Held, the sword is picked up; let go in the middle of the cap (its right half), it goes after it.
            Command($"drag {sword} {cap}");

            RunUntil(() => Titles().First() == "Leather cap" && Titles()[1] == "Iron sword");
            // Exactly one save_sort request is expected. Its form lists the backpack ids in the
            // new order, with 101, the sword, now after 102, the cap.
            var save = Server.Requests.Single(r => r.Query.GetValueOrDefault("mode") == "save_sort");
            Assert.Equal(("backpack", "102,101,103,104,106,108"), (save.Query["sort_mode"], save.Form["sort"]));
        }
    }
}

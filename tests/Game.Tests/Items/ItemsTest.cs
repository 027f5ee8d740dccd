using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.Tests.Login;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.Engine;

namespace Game.Tests.Items
{
    /// <summary>The program signed in as hero, its inventory window opened by its id (nothing in the code opens it).</summary>
    public abstract class ItemsTest : LoginTest
    {
        protected const string Window = "UI/regularContainer/InventoryAndPaperdoll(Clone)/";
        protected const string Inventory = Window + "Inventory/light/";

        protected void OpenInventory()
        {
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => Ask<IGameModelProvider>().GetGameModel()?.GameState == GameStates.MainSquare && Ask<IRawLocalizationDataProvider>().IsReady);
            Ask<IUiManager>().OpenArbitraryUi(Uis.InventoryAndPaperdoll);
            Settle();
        }

        /// <summary>Runs until the inventory shows its items with their full data (after a load or a reload).</summary>
        protected void Settle() => RunUntil(() => Titles().Any() && ItemsIn(Inventory + "itemsContainer").All(item => item.Model.IsFullDataSet));

        /// <summary>The items shown under the path, top row first, left to right.</summary>
        protected static IItem[] ItemsIn(string path) => (EngineLoop.FindPath(path)?.GetComponentsInChildren<IItem>() ?? new IItem[0])
            .OrderBy(item => -item.Transform.localPosition.y).ThenBy(item => item.Transform.localPosition.x).ToArray();

        protected static string[] Titles(string path = Inventory + "itemsContainer") => ItemsIn(path).Select(item => item.Model.Title).ToArray();

        /// <summary>Whether a message window shows the text (other windows may show theirs too).</summary>
        protected static bool ShowsMessage(string text) =>
            EngineLoop.FindPath("UI/overlayContainer")?.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Any(field => field.text == text) == true;

        /// <summary>
        /// The path of the item with that title under the container. Pooled items all bear the prefab's name, so the
        /// items there are first named after their titles to tell them apart.
        /// </summary>
        protected static string ItemPath(string container, string title)
        {
            foreach (var shown in ItemsIn(container)) shown.GameObject.name = shown.Model.Title;
            return EngineLoop.PathOf(ItemsIn(container).Single(item => item.Model.Title == title).Transform);
        }

        /// <summary>The pointer's place, and the left button held down or let go (the console's key command holds it one frame).</summary>
        protected static void Pointer(float x, float y, bool? held = null)
        {
            typeof(Input).GetProperty("mousePosition").SetValue(null, new Vector3(x, y));
            if (held == null) return;
            HashSet<KeyCode> Keys(string name) => (HashSet<KeyCode>)typeof(Input).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (held.Value) Keys("held").Add(KeyCode.Mouse0);
            else Keys("held").Remove(KeyCode.Mouse0);
            Keys(held.Value ? "down" : "up").Add(KeyCode.Mouse0);
        }
    }
}

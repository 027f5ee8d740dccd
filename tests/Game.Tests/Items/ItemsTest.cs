using System.Linq;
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
    /// <summary>The program signed in as hero, its inventory window opened as the HUD's inventory button opens it.</summary>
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

        /// <summary>
        /// The path of the item with that title under the container. Pooled items all bear the prefab's name, so the
        /// items there are first named after their titles to tell them apart.
        /// </summary>
        protected static string ItemPath(string container, string title)
        {
            foreach (var shown in ItemsIn(container)) shown.GameObject.name = shown.Model.Title;
            return EngineLoop.PathOf(ItemsIn(container).Single(item => item.Model.Title == title).Transform);
        }
    }
}

/*
 * Opens the paperdoll for the smith, whose cage gives a pet, switches to the pet tab and reads the
 * pet's labels, helmet slot, info, abilities and food by path under the pet paperdoll. Feeding
 * through the food item's context button is then checked on screen and in the pet's saved file,
 * one bone at a time.
 */
using System.IO;
using System.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.ZenbeRixWindows
{
    public class PetTests : LoginTest
    {
        private const string Paperdoll = "UI/regularContainer/Paperdoll(Clone)/Paperdoll/";
        private const string Pet = Paperdoll + "petPartRoot/PetPaperdoll/";

        /// <summary>
        /// Throws when the path is missing, so it is only called after the food list shows that the
        /// pet part has loaded.
        /// </summary>
        private static string Text(string path) => EngineLoop.FindPath(Pet + path).GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// Lists the model titles of the item views under a slot or list; an item view with no
        /// model adds a null.
        /// </summary>
        private static string[] Titles(string path) => EngineLoop.FindPath(Pet + path).GetComponentsInChildren<IItem>().Select(item => item.Model?.Title).ToArray();

        [Fact]
        public void ThePetsPaperdollShowsThePetAndFeedingItChangesWhatTheNextLoadShows()
        {
            StartProgram();
            SignIn("smith", "smith123");
            // Opening the paperdoll waits for the main square and for the localization data to be
            // ready.
            RunUntil(() => Ask<IGameModelProvider>().GetGameModel()?.GameState == GameStates.MainSquare && Ask<IRawLocalizationDataProvider>().IsReady);
            Ask<IUiManager>().OpenArbitraryUi(Uis.Paperdoll);
            // The cage on the player gives a pet: the tabs show; the pet's tab shows its paperdoll.
            RunUntil(() => EngineLoop.FindPath(Paperdoll + "tabsRoot")?.activeSelf == true);
            Assert.False(EngineLoop.FindPath(Paperdoll + "petPartRoot").activeSelf);
            Command($"click {Paperdoll}petTabTab");
            RunUntil(() => Titles("foodListContent").Any());

            Assert.Equal(("Rex", "3"), (Text("nameLabel"), Text("leveLabel")));
            Assert.Equal(("40%", "50%"), (Text("foodProgressLabel"), Text("energyPogressLabel")));
            Assert.Equal(new[] { "Pet helmet" }, Titles("helmetSlot"));
            Assert.Equal(new[] { "Strength", "12", "Wins", "3/10" }, EngineLoop.FindPath(Pet + "infoListContent").GetComponentsInChildren<TextMeshProUGUI>().Select(text => text.text));
            Assert.Single(EngineLoop.FindPath(Pet + "abilitiesListContent").GetComponentsInChildren<global::VelroLix.SkillTree.Skill>());
            Assert.Equal(new[] { "Bone" }, Titles("foodListContent"));
            Assert.False(EngineLoop.FindPath(Paperdoll + "characterPartRoot").activeSelf);

            // Feeding: one bone less, 20 more satiety, as the pet's file now holds.
            Command($"click {Pet}foodListContent/Item(Clone)/contextButton");
            // Each bone adds 20 to the satiety: 40% becomes 60%, which the pet's file holds as
            // food="60", and the second feeding reaches 80% and empties the food list.
            RunUntil(() => Text("foodProgressLabel") == "60%");
            Assert.Contains("food=\"60\"", File.ReadAllText(Path.Combine(DataDir, "pet", "smith.xml")));
            Command($"click {Pet}foodListContent/Item(Clone)/contextButton");
            RunUntil(() => Text("foodProgressLabel") == "80%" && !Titles("foodListContent").Any());
        }
    }
}

using System.IO;
using System.Linq;
using Game.Tests.Login;
using Start;
using TMPro;
using UnityEngine.Engine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Battle
{
    public class EffectsEditorTests : LoginTest
    {
        private const string Editor = "EffectsEditor/";

        [Fact]
        public void TheEditorListsTheDescriptorsCollectionsPreviewsAnEffectAndSavesItsJsonToTheHost()
        {
            EngineLoop.Reset();
            Boot.ServerUrl = Server.Url;
            Boot.RegisterScenes();
            SceneManager.LoadScene("EffectsEditor");
            RunUntil(() => EngineLoop.FindPath(Editor + "collectionEntriesContainer/Entry(Clone)") != null);
            Assert.Equal("Fireball", EngineLoop.FindPath(Editor + "collectionEntriesContainer/Entry(Clone)/textField").GetComponent<TMP_Text>().text);

            // The collection's effect plays on a field for the preview.
            Command($"click {Editor}collectionEntriesContainer/Entry(Clone)/button");
            Command($"click {Editor}effectEntriesContainer/Entry(Clone)/button");
            RunUntil(() => EngineLoop.FindPath("SmallHumanBattlefield(Clone)/containerOverChips/Effect(Clone)") != null);

            Command($"click {Editor}addCollectionButton");
            Command($"click {Editor}saveButton");
            var descriptor = Path.Combine(DataDir, "www", "files", "abieffects", "descriptor.json");
            RunUntil(() => File.ReadAllText(descriptor).Contains("\"New Collection\""));
            Assert.Contains("\"Fireball\"", File.ReadAllText(descriptor));
            Assert.Equal(2, EngineLoop.FindPath(Editor + "collectionEntriesContainer").transform.Cast<UnityEngine.Transform>().Count());
        }
    }
}

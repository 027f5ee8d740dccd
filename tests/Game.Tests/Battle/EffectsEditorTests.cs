/*
 * Tests of the effects editor scene, which is loaded directly instead of through sign-in.
 * StartEditor resets the engine loop, points Boot at the test server, registers the scenes and
 * loads EffectsEditor, then waits until a collection entry is listed. One test previews Fireball's
 * effect, adds a collection and saves, then checks descriptor.json among the server's files. The
 * other test checks that no exception is logged while the editor starts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Tests.Login;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Battle
{
    public class EffectsEditorTests : LoginTest
    {
        private const string Editor = "EffectsEditor/";

        /// <summary>Starts the editor as the program does with the scene as its argument, run until it lists the collections.</summary>
        private void StartEditor(System.Action beforeScene = null)
        {
            EngineLoop.Reset();
            Boot.ServerUrl = Server.Url;
            Boot.RegisterScenes();
            // The hook runs after the scenes are registered but before the scene loads, so a log
            // listener is already attached for the scene's first frames.
            beforeScene?.Invoke();
            SceneManager.LoadScene("EffectsEditor");
            RunUntil(() => EngineLoop.FindPath(Editor + "collectionEntriesContainer/Entry(Clone)") != null);
        }

        [Fact]
        public void TheEditorListsTheDescriptorsCollectionsPreviewsAnEffectAndSavesItsJsonToTheHost()
        {
            StartEditor();
            Assert.Equal("Fireball", EngineLoop.FindPath(Editor + "collectionEntriesContainer/Entry(Clone)/textField").GetComponent<TMP_Text>().text);

            // The collection's effect plays on a field for the preview.
            Command($"click {Editor}collectionEntriesContainer/Entry(Clone)/button");
            Command($"click {Editor}effectEntriesContainer/Entry(Clone)/button");
            RunUntil(() => EngineLoop.FindPath("SmallHumanBattlefield(Clone)/containerOverChips/Effect(Clone)") != null);

            // Saving writes the collections to www/files/abieffects/descriptor.json. The file then
            // holds both Fireball and the added "New Collection", and the list shows these two
            // entries.
            Command($"click {Editor}addCollectionButton");
            Command($"click {Editor}saveButton");
            var descriptor = Path.Combine(DataDir, "www", "files", "abieffects", "descriptor.json");
            RunUntil(() => File.ReadAllText(descriptor).Contains("\"New Collection\""));
            Assert.Contains("\"Fireball\"", File.ReadAllText(descriptor));
            Assert.Equal(2, EngineLoop.FindPath(Editor + "collectionEntriesContainer").transform.Cast<UnityEngine.Transform>().Count());
        }

        [Fact]
        public void TheEditorStartsWithNoExceptionThoughItsWarmUpFieldsAreDestroyedBeforeTheyRun()
        {
            var exceptions = new List<string>();
            // Only messages logged as exceptions are collected; other log types are ignored.
            Application.LogCallback log = (text, _, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            try
            {
                StartEditor(() => Application.logMessageReceived += log);
                Frames(10);
            }
            finally { Application.logMessageReceived -= log; }
            Assert.Empty(exceptions);
        }
    }
}

using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Game.Tests.Login;
using Start;
using Start.Scenes;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MapClient
{
    /// <summary>160's staff editor, run instead of the game against the stand-in.</summary>
    public class LocationsEditorTests : LoginTest
    {
        private static byte[] Inflated(byte[] packed)
        {
            using var output = new MemoryStream();
            using (var zlib = new ZLibStream(new MemoryStream(packed), CompressionMode.Decompress)) zlib.CopyTo(output);
            return output.ToArray();
        }

        [Fact]
        public void TheEditorLoadsTheLocationsMapSavesItBackToTheHostAndQuits()
        {
            EngineLoop.Reset();
            Boot.ServerUrl = Server.Url;
            Boot.RegisterScenes();
            SceneManager.LoadScene("LocationsEditor");
            var file = Path.Combine(DataDir, "www", "files", "locations", $"{LocationsEditorScene.LocationId:D8}.map");
            var original = File.ReadAllBytes(file);
            RunUntil(() => EngineLoop.FindPath("LocationsEditor/Entries/Entry(Clone)") != null);

            Command("click LocationsEditor/Save");
            RunUntil(() => Requested($"locsave.php?t={LocationsEditorScene.LocationId}"));
            RunUntil(() => Message("Сохранено."));
            Assert.Equal(Inflated(original), Inflated(File.ReadAllBytes(file)));

            // Its quit logs out first, as the game's does: the editor is the host's provider.
            Command("quit");
            RunUntil(() => Application.IsQuitting);
            Assert.True(Requested("logout.php"));
        }

        [Fact]
        public void AnObjectOfNoRaceIsSavedBackAsItWasRead()
        {
            EngineLoop.Reset();
            Boot.ServerUrl = Server.Url;
            Boot.RegisterScenes();
            var file = Path.Combine(DataDir, "www", "files", "locations", $"{LocationsEditorScene.LocationId:D8}.map");
            var original = Inflated(File.ReadAllBytes(file));
            original[70] = 0xFF; // the tavern's race byte: -1, no race
            using (var packed = new MemoryStream())
            {
                using (var zlib = new ZLibStream(packed, CompressionMode.Compress, true)) zlib.Write(original);
                File.WriteAllBytes(file, packed.ToArray());
            }
            SceneManager.LoadScene("LocationsEditor");
            RunUntil(() => EngineLoop.FindPath("LocationsEditor/Entries/Entry(Clone)") != null);

            Command("click LocationsEditor/Save");
            RunUntil(() => Message("Сохранено."));
            Assert.Equal(original, Inflated(File.ReadAllBytes(file)));
        }

        [Fact]
        public void AMapWithNoBehaviourBlockIsSavedWithEveryCellOpenToBothRaces()
        {
            EngineLoop.Reset();
            Boot.ServerUrl = Server.Url;
            Boot.RegisterScenes();
            var file = Path.Combine(DataDir, "www", "files", "locations", $"{LocationsEditorScene.LocationId:D8}.map");
            var expected = Inflated(File.ReadAllBytes(file));
            Array.Clear(expected, 1497, 130); // the Behaviour block (1492-1626): every cell 0, both races
            var withoutBehaviour = expected.Take(1492).Concat(expected.Skip(1627)).ToArray();
            BitConverter.GetBytes(withoutBehaviour.Length - 4).CopyTo(withoutBehaviour, 0);
            using (var packed = new MemoryStream())
            {
                using (var zlib = new ZLibStream(packed, CompressionMode.Compress, true)) zlib.Write(withoutBehaviour);
                File.WriteAllBytes(file, packed.ToArray());
            }
            SceneManager.LoadScene("LocationsEditor");
            RunUntil(() => EngineLoop.FindPath("LocationsEditor/Entries/Entry(Clone)") != null);

            Command("click LocationsEditor/Save");
            RunUntil(() => Message("Сохранено."));
            Assert.Equal(expected, Inflated(File.ReadAllBytes(file)));
        }

        [Fact]
        public void AFailedListFetchIsShownAndTheMapStillLoads()
        {
            EngineLoop.Reset();
            Boot.ServerUrl = Server.Url;
            Boot.RegisterScenes();
            File.Delete(Path.Combine(DataDir, "www", "files", "admin", "localization", "xml", "ru", "actionicons.xml"));
            SceneManager.LoadScene("LocationsEditor");
            RunUntil(() => EngineLoop.FindPath("LocationsEditor/Entries/Entry(Clone)") != null);
            Assert.Contains("Ошибка запроса", EngineLoop.Dump());
        }
    }
}

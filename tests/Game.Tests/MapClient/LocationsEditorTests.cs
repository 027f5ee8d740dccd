/*
 * Runs the LocationsEditor scene directly instead of through StartProgram. Each test resets the
 * engine loop, points Boot at the test server and registers the scenes before loading. Round-trip
 * tests rewrite or read the location's zlib-packed map in the server's data copy, press Save, and
 * compare decompressed bytes. Comparing decompressed bytes matters because the same content can
 * compress differently. Failure tests delete one data file so that a single fetch fails, then look
 * for "Ошибка запроса" in the engine dump.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Decompresses a zlib buffer. The inner using closes the zlib stream before output is
        /// read, so all of its data has been copied.
        /// </summary>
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
            // The location id is zero-padded to eight digits by D8; for example, 17 gives
            // 00000017.map.
            var file = Path.Combine(DataDir, "www", "files", "locations", $"{LocationsEditorScene.LocationId:D8}.map");
            var original = File.ReadAllBytes(file);
            RunUntil(() => EngineLoop.FindPath("LocationsEditor/Entries/Entry(Clone)") != null);

            Command("click LocationsEditor/Save");
            // Waits until the server has logged the save request for this location, not just any
            // request.
            RunUntil(() => Requested($"locsave.php?t={LocationsEditorScene.LocationId}"));
            RunUntil(() => Message("Сохранено."));
            // The saved map must decompress to exactly the bytes that were read.
            Assert.Equal(Inflated(original), Inflated(File.ReadAllBytes(file)));

            // Its quit logs out first, as the game's does: the editor is the host's provider.
            Command("quit");
            RunUntil(() => Application.IsQuitting);
            Assert.True(Requested("logout.php"));
        }

        /// <summary>
        /// Same path as the first test builds inline; the helpers below read and write through it.
        /// </summary>
        private string MapFile => Path.Combine(DataDir, "www", "files", "locations", $"{LocationsEditorScene.LocationId:D8}.map");

        /// <summary>Writes the location's map as <paramref name="map"/>, starts the editor on it, saves, and returns what the save wrote.</summary>
        private byte[] SavedBackAfterWriting(byte[] map)
        {
            EngineLoop.Reset();
            Boot.ServerUrl = Server.Url;
            Boot.RegisterScenes();
            using (var packed = new MemoryStream())
            {
                // leaveOpen keeps packed usable after the zlib stream is disposed, and disposing
                // it writes the last compressed bytes before ToArray runs.
                using (var zlib = new ZLibStream(packed, CompressionMode.Compress, true)) zlib.Write(map);
                File.WriteAllBytes(MapFile, packed.ToArray());
            }
            SceneManager.LoadScene("LocationsEditor");
            RunUntil(() => EngineLoop.FindPath("LocationsEditor/Entries/Entry(Clone)") != null);

            Command("click LocationsEditor/Save");
            RunUntil(() => Message("Сохранено."));
            // Returns the decompressed bytes of the file the save wrote, for byte-by-byte
            // comparison.
            return Inflated(File.ReadAllBytes(MapFile));
        }

        [Fact]
        public void AnObjectOfNoRaceIsSavedBackAsItWasRead()
        {
            var original = Inflated(File.ReadAllBytes(MapFile));
            original[70] = 0xFF; // the tavern's race byte: -1, no race
            Assert.Equal(original, SavedBackAfterWriting(original));
        }

        [Fact]
        public void AMapWithNoBehaviourBlockIsSavedWithEveryCellOpenToBothRaces()
        {
            var expected = Inflated(File.ReadAllBytes(MapFile));
            Array.Clear(expected, 1497, 130); // the Behaviour block (1492-1626): every cell 0, both races
            // Cuts bytes 1492 through 1626 out of the map, 135 bytes in total.
            var withoutBehaviour = expected.Take(1492).Concat(expected.Skip(1627)).ToArray();
            // Rewrites the first four bytes as the new length minus four, in BitConverter's byte
            // order. For example, a 2000-byte map becomes 1865 bytes with 1861 stored. The save is
            // expected to put the block back filled with zeros.
            BitConverter.GetBytes(withoutBehaviour.Length - 4).CopyTo(withoutBehaviour, 0);
            Assert.Equal(expected, SavedBackAfterWriting(withoutBehaviour));
        }

        [Fact]
        public void AFailedListFetchIsShownAndTheMapStillLoads()
        {
            EngineLoop.Reset();
            Boot.ServerUrl = Server.Url;
            Boot.RegisterScenes();
            // Removing actionicons.xml makes that list's fetch fail while the map file stays
            // readable.
            File.Delete(Path.Combine(DataDir, "www", "files", "admin", "localization", "xml", "ru", "actionicons.xml"));
            SceneManager.LoadScene("LocationsEditor");
            RunUntil(() => EngineLoop.FindPath("LocationsEditor/Entries/Entry(Clone)") != null);
            Assert.Contains("Ошибка запроса", EngineLoop.Dump());
        }

        [Fact]
        public void AFailedObjectTypesFetchIsShownAndTheEditorStopsWithNoException()
        {
            EngineLoop.Reset();
            var exceptions = new List<string>();
            // The handler is on the static Application event and collects only messages logged as
            // exceptions.
            Application.logMessageReceived += (text, _, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Boot.ServerUrl = Server.Url;
            Boot.RegisterScenes();
            File.Delete(Path.Combine(DataDir, "locations", "world.xml")); // the object types' answer fails
            SceneManager.LoadScene("LocationsEditor");
            RunUntil(() => EngineLoop.Dump().Contains("Ошибка запроса"));
            // After the error appears, frames run for up to one more second, stopping early as
            // soon as any exception is logged.
            var end = DateTime.UtcNow.AddSeconds(1);
            RunUntil(() => exceptions.Count > 0 || DateTime.UtcNow > end);
            Assert.Empty(exceptions);
        }
    }
}

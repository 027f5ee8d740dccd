/*
 * Tests the map client's parts on their own, without starting the program. A hand-built zlib .map
 * file goes through MapFilesUtility.Parse. Hand-written FlashByteArray payloads go through the
 * Protocol tables and CommandDataParser, and a FlashLocationServerInitializer with a
 * LocationSocketServer is driven by emulated packets. Path finding runs on a
 * NewLocationGraphValue, and an ObjectTypesLoader runs against a LocalServer. Block, BigEndian and
 * MapFile build the file layout the parser reads, and Packet builds server packets. Graph and
 * TypesLoader register the ScriptableObject assets through ScriptableObjectsStaticInterface before
 * the component under test is initialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using UniRx;
using FlashSubstitutes;
using FlashSubstitutes.flash.utils;
using Start;
using UnityEngine;
using VelroLix;
using VelroLix.Location.Objects;
using VelroLix.Values.Simple;
using VelroLix.FlashRewrittenClassStructure.net;
using VelroLix.FlashRewrittenClassStructure.config;
using Xunit;

namespace Game.Tests.MapClient
{
    /// <summary>007's map client: the .map block parser, the locations protocol's tables and path finding on its graph.</summary>
    public class MapClientTests : EngineTest
    {
        /// <summary>A block: its length (the id byte counted), its id, its body; big endian, as the parser reads.</summary>
        private static byte[] Block(byte id, params byte[] body) => BigEndian((uint) body.Length + 1).Concat(new[] { id }).Concat(body).ToArray();

        /// <summary>
        /// BitConverter gives the machine's byte order, so reversing it yields big endian on
        /// little-endian hosts; for example, 86400 becomes 00 01 51 80.
        /// </summary>
        private static byte[] BigEndian(uint value) => BitConverter.GetBytes(value).Reverse().ToArray();

        private static byte[] MapFile(params byte[][] blocks)
        {
            // The blocks are joined in the given order, and the total is prefixed as a four-byte
            // big-endian length before compression.
            var all = blocks.SelectMany(b => b).ToArray();
            var raw = BigEndian((uint) all.Length).Concat(all).ToArray();
            using var output = new MemoryStream();
            // Disposing the zlib stream flushes its tail into output before ToArray reads it.
            using (var zlib = new ZLibStream(output, CompressionLevel.Optimal)) zlib.Write(raw, 0, raw.Length);
            return output.ToArray();
        }

        [Fact]
        public void AMapFilesBlocksBecomeTheLocationsCellsTransitionsAndNeighbours()
        {
            // Per the assertion below, surface bytes 1, 128, 129 and 0 read as UnBlocked,
            // NotANeutralZone, NeutralZone and Blocked.
            var surface = new byte[130];
            surface[0] = 1;
            surface[1] = 128;
            surface[2] = 129;
            // Per the assertion, behaviour bytes 0, 1 and 2 at cells 2 to 4 read as Common, Human
            // and Dwarf.
            var behaviour = new byte[130];
            behaviour[3] = 1;
            behaviour[4] = 2;
            // Transition layout: id 7, x 3, y 2, destination id 42 as four big-endian bytes, then
            // destination x 4 and y 9.
            var transition = new byte[] { 7, 3, 2 }.Concat(BigEndian(42)).Concat(new byte[] { 4, 9 }).ToArray();
            // Block 1 holds the build date in seconds, 2 the surface, 4 a count of one followed by
            // the transition, 6 eight neighbour ids and 8 the behaviour.
            var map = MapFile(
                Block(1, BigEndian(86400)),
                Block(2, surface),
                Block(4, new byte[] { 1 }.Concat(transition).ToArray()),
                Block(6, Enumerable.Range(1, 8).SelectMany(n => BigEndian((uint) n)).ToArray()),
                Block(8, behaviour));

            var result = MapFilesUtility.Parse(map, 5);

            // 86400 seconds after the Unix epoch is exactly one day, so 2 January 1970 UTC.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), result.BuildDate);
            Assert.Equal(new[] { CellSurfaceType.UnBlocked, CellSurfaceType.NotANeutralZone, CellSurfaceType.NeutralZone, CellSurfaceType.Blocked }, result.Surface.Take(4));
            // One surface entry per byte of the 130-byte block.
            Assert.Equal(130, result.Surface.Count);
            Assert.Equal(new[] { CellRaceType.Common, CellRaceType.Human, CellRaceType.Dwarf }, result.Behaviour.Skip(2).Take(3));
            var t = Assert.Single(result.Transitions);
            Assert.Equal((7, 3, 2, 42u, 4, 9), (t.Id, t.X, t.Y, t.DestinationLocId, t.DestinationLocX, t.DestinationLocY));
            Assert.Equal(Enumerable.Range(1, 8), result.Neighbours);
        }

        [Fact]
        public void AMapWithAnUnknownBlockOrAWrongLengthIsRefused()
        {
            // Block id 42 is not one the parser accepts, so the whole file is refused.
            Assert.Throws<ApplicationException>(() => MapFilesUtility.Parse(MapFile(Block(1, BigEndian(0)), Block(42, 1, 2)), 5));

            // Builds a valid file, unpacks it, appends one zero byte and repacks it, so the
            // content no longer matches its declared length.
            var file = MapFile(Block(1, BigEndian(0)));
            var raw = new FlashByteArray(file);
            raw.Uncompress();
            var bytes = raw.ToArray().Concat(new byte[] { 0 }).ToArray();
            using var output = new MemoryStream();
            using (var zlib = new ZLibStream(output, CompressionLevel.Optimal)) zlib.Write(bytes, 0, bytes.Length);
            Assert.Throws<ApplicationException>(() => MapFilesUtility.Parse(output.ToArray(), 5));
        }

        [Fact]
        public void TheProtocolsTablesReadTheServersAnswers()
        {
            // The table is read both ways: a name gives an id, and an id gives a name.
            Assert.Equal(12, Protocol.GetCommandId("CA_MOVE"));
            Assert.Equal("CA_MAP_INFO", Protocol.GetCommandInfo(8).name);

            // CA_MAP_INFO's incoming arguments are an int, a UTF string and another int, read back
            // in that order.
            var answer = new FlashByteArray();
            answer.WriteInt(17);
            answer.WriteUTF("00000017");
            answer.WriteInt(1234);
            answer.Position = 0;
            var mapInfo = CommandDataParser.Parse(answer, Protocol.GetCommandInfo(8).argsIn);
            Assert.Equal(new object[] { 17, "00000017", 1234 }, mapInfo.ToArray());

            // CE_MAP_UPDATE: a location's cells with their clients.
            var update = new FlashByteArray();
            // CE_MAP_UPDATE layout: location id, a short cell count, then each cell's x, y and
            // status bytes, followed by a short client count and each client's fields.
            update.WriteInt(17);
            update.WriteShort(1);
            update.WriteByte(3); update.WriteByte(4); update.WriteByte((byte) MapCellStatus.Fight);
            update.WriteShort(1);
            update.WriteByte(1); update.WriteInt(100); update.WriteUTF("hero"); update.WriteInt(7); update.WriteByte(2); update.WriteByte(12); update.WriteByte(1);
            update.Position = 0;
            var parsed = CommandDataParser.Parse(update, Protocol.GetEventInfo(4).args);
            Assert.Equal(17, parsed[0]);
            // The cell list arrives as an object[] of MapCellInfo at index 1.
            var cell = (MapCellInfo) ((object[]) parsed[1])[0];
            Assert.Equal((3, 4, MapCellStatus.Fight), (cell.X, cell.Y, cell.Status));
            var client = cell.Clients.Single();
            Assert.Equal((1, 100, "hero", 7, 2, 12, 1), (client.Status, client.Id, client.Name, client.Art, client.Race, client.Level, client.Gender));

            // CA_GET_CLIENT_IDS ends with a counted list of ints, read as a flat list.
            var ids = new FlashByteArray();
            // Two bytes, an int and six shorts make nine fields, so the counted list (a count of
            // 2, then the ints 55 and 66) lands at index 9.
            ids.WriteByte(1); ids.WriteByte(2); ids.WriteInt(3);
            for (var i = 0; i < 6; i++) ids.WriteShort(i);
            ids.WriteShort(2); ids.WriteInt(55); ids.WriteInt(66);
            ids.Position = 0;
            var clientIds = CommandDataParser.Parse(ids, Protocol.GetCommandInfo(10).argsIn);
            Assert.Equal(new object[] { 55, 66 }, (object[]) clientIds[9]);
        }

        /// <summary>A packet as the locations server sends it: its sequence id, command id, status (or event id), body.</summary>
        private static FlashByteArray Packet(uint id, short command, short status, Action<FlashByteArray> body = null)
        {
            var packet = new FlashByteArray();
            packet.WriteUnsignedInt(id);
            packet.WriteShort(command);
            packet.WriteShort(status);
            body?.Invoke(packet);
            // The position is reset so that readers start at the sequence id.
            packet.Position = 0;
            return packet;
        }

        private static XmlDocument Xml(string text)
        {
            var xml = new XmlDocument();
            xml.LoadXml(text);
            return xml;
        }

        [Fact]
        public void TheFlashServerHandsAnAnswerOnBeforeTheEventsBehindItAndDropsAPacketOutOfSequence()
        {
            // Set before the initializer is built, as global configuration it reads.
            ConfigBase.OuterPlaceForLocal = "http://127.0.0.1/";
            // SceneBuilder.Add fills the named private fields; most of them are empty assets that
            // this test does not read.
            var initializer = SceneBuilder.Add<FlashLocationServerInitializer>("FlashLocationServerInitializer",
                ("_stageHolder", SceneBuilder.Add<StageHolder>("StageHolder")), ("_locationSetting", SceneBuilder.Asset<LocationSettings>()),
                ("_objecttypesXmlUrl", SceneBuilder.Asset<StringValue>()), ("_locationDataPath", SceneBuilder.Asset<StringValue>()),
                ("_actionIconsXmlUrl", SceneBuilder.Asset<StringValue>()), ("_actionsXmlUrl", SceneBuilder.Asset<StringValue>()),
                ("_actionUrl", SceneBuilder.Asset<StringValue>()));
            // The first XML's params carry host, port and user_id; the assertion shows port and
            // user id landing in LocationClientConfig.instance.
            var server = initializer.Initialize(Xml("<root><left_frame><fv><param><name>host</name><value>127.0.0.1</value></param>" +
                "<param><name>port</name><value>9001</value></param><param><name>user_id</name><value>1001</value></param></fv></left_frame></root>"), Xml("<root/>"));
            Assert.Equal((9001, 1001), (LocationClientConfig.instance.Port, LocationClientConfig.instance.UserId));
            var socketServer = SceneBuilder.Asset<LocationSocketServer>();
            // Hooks the socket server to the new server before the subscriptions below are made.
            socketServer.Initialize(server);
            var seen = new List<string>();
            ((ICaCommandsDataProvider) socketServer).Statuses.Subscribe(s => seen.Add($"status {s.LocationId} {s.X},{s.Y}"));
            ((ICeEventsDataProvider) socketServer).CeMapUpdates.Subscribe(u =>
                seen.AddRange(u.Infos.SelectMany(i => i.Clients.Select(c => $"update {u.LocationId} {i.Position} {i.Status} {c.Name} race {(sbyte) c.Race}"))));

            // Connected through the emulator (no socket); a command is out, its answer awaited: the map update that
            // comes first waits behind the answer.
            server.AlwaysUseEmulator = true;
            server.connect();
            server.emulateOutput();
            // Packet 40 is event 4, one cell with one client, written in the same layout as the
            // protocol test.
            server.emulateInput(Packet(40, Protocol.CmdEvent, 4, p =>
            {
                p.WriteInt(17);
                p.WriteShort(1);
                p.WriteByte(3); p.WriteByte(4); p.WriteByte((byte) MapCellStatus.Fight);
                p.WriteShort(1);
                p.WriteByte(1); p.WriteInt(100); p.WriteUTF("hero"); p.WriteInt(7); p.WriteByte(2); p.WriteByte(12); p.WriteByte(1);
            }));
            // Nothing is delivered yet: the event is held while the answer is awaited.
            Assert.Empty(seen);
            // Packet 41 follows 40 in sequence: a successful CA_STATUS for location 17 at 5,6 with
            // a trailing short 0.
            server.emulateInput(Packet(41, Protocol.GetCommandId("CA_STATUS"), Protocol.CsSuccess, p =>
            {
                p.WriteInt(17); p.WriteByte(5); p.WriteByte(6); p.WriteShort(0);
            }));
            // The answer is delivered first, then the held update; the cast to sbyte prints the
            // client's race as 2.
            Assert.Equal(new[] { "status 17 5,6", "update 17 (3, 4) Fight hero race 2" }, seen);

            // A packet whose sequence id skips one drops the connection; nothing of it comes through.
            server.emulateInput(Packet(43, Protocol.GetCommandId("CA_STATUS"), Protocol.CsSuccess, p =>
            {
                p.WriteInt(18); p.WriteByte(1); p.WriteByte(1); p.WriteShort(0);
            }));
            // The count is still the two entries from before, so packet 43's status never arrived.
            Assert.Equal(2, seen.Count);
            Assert.False(server.IsOnline);
        }

        private static NewLocationGraphValue Graph()
        {
            T Named<T>(string name) where T : ScriptableObject
            {
                var asset = SceneBuilder.Asset<T>();
                asset.name = name;
                return asset;
            }
            // The asset list must be registered before value.Initialize runs, which is why Graph
            // builds it first.
            SceneBuilder.Add<ScriptableObjectsStaticInterface>("ScriptableObjectsStaticInterface", ("_scriptableObjects", new ScriptableObject[]
            {
                SceneBuilder.Asset<MainThreadTasksQueuer>(), SceneBuilder.Asset<HttpServer>(),
                Named<StringValue>("LocationDataPath"), Named<BoolReactiveStatefulValue>("IsEditorMode"), Named<StringValue>("objecttypesXmlUrl"),
                Named<StringValue>("EditorCookieString"), Named<IntReactiveStatefulValue>("ActiveLocationIdValue"),
                SceneBuilder.Asset<LocationObjectsRefreshQueryReactiveStatelessValue>(), SceneBuilder.Asset<global::VelroLix.Chat.JsActionReactiveStatelessValue>(),
                Named<ObjectsServiceUpdateReactiveStatelessValue>("ObjectsUpdates"), Named<TypeObjectPairReactiveStatelessValue>("ObjectsRemoved"),
                Named<IntReactiveStatelessValue>("RegisterLocationForMapUpdates"), Named<IntReactiveStatelessValue>("UnregisterLocationForMapUpdates"),
                Named<IntReactiveCollectionValue>("NeighbourLocations"), Named<ExceptionReactiveStatelessValue>("HttpException"),
            }));
            var value = SceneBuilder.Asset<NewLocationGraphValue>();
            value.Initialize();
            return value;
        }

        [Fact]
        public void APathGoesAroundBlockedCellsAndNoneLeadsIntoAClosedCell()
        {
            var graph = Graph().Value;
            // Location 5 sits at global 0,0; the loop below covers 130 cells as 13 columns by 10
            // rows (i % 13, i / 13).
            graph.RegisterLocation(5, new Vector2Int(0, 0));
            foreach (var cell in Enumerable.Range(0, 130).Select(i => graph.GetCellByCellLocalCoordinates(5, new Vector2Int(i % 13, i / 13))))
                cell.SurfaceType = CellSurfaceType.UnBlocked;
            // A wall across column 6 with a gap at row 9.
            for (var y = 0; y < 9; y++) graph.GetCellByCellLocalCoordinates(5, new Vector2Int(6, y)).SurfaceType = CellSurfaceType.Blocked;
            // An empty actor map, so no actor occupies any cell.
            var none = new Dictionary<Vector2Int, List<IActorView>>();
            var from = graph.GetCellByCellLocalCoordinates(5, new Vector2Int(2, 2));
            var to = graph.GetCellByCellLocalCoordinates(5, new Vector2Int(10, 2));

            var path = graph.FindPath(from, to, CellSurfaceType.UnBlocked | CellSurfaceType.NeutralZone, ActorRace.Human, none, true).ToList();

            Assert.Same(to, path.Last());
            Assert.All(path, c => Assert.Equal(CellSurfaceType.UnBlocked, c.SurfaceType));
            Assert.Contains(path, c => c.LocalCoordinates == new Vector2Int(6, 9));
            // Consecutive steps must be under 1.5 apart, which allows straight and diagonal moves
            // (about 1.41) but no jumps.
            for (var i = 1; i < path.Count; i++)
                Assert.True(Vector2Int.Distance(path[i - 1].GlobalCoordinates, path[i].GlobalCoordinates) < 1.5f);

            // Closing the gap at 6,9 leaves no route around the wall, so FindPath returns null.
            graph.GetCellByCellLocalCoordinates(5, new Vector2Int(6, 9)).SurfaceType = CellSurfaceType.Blocked;
            Assert.Null(graph.FindPath(from, to, CellSurfaceType.UnBlocked | CellSurfaceType.NeutralZone, ActorRace.Human, none, true));
        }

        /// <summary>A location's object types loader asking the server for the types, the admin host there too.</summary>
        private static ObjectTypesLoader TypesLoader(LocalServer server)
        {
            // The admin host asset carries the server's URL and is registered under the name
            // AdminHttpHost.
            var admin = SceneBuilder.Asset<StringValue>(("_defaultState", server.Url));
            admin.name = "AdminHttpHost";
            SceneBuilder.Add<ScriptableObjectsStaticInterface>("ScriptableObjectsStaticInterface", ("_scriptableObjects", new ScriptableObject[] { admin }));
            // Wraps an asset in a container by setting its _object field, for the loader's
            // container-typed fields.
            T Container<T>(ScriptableObject value) where T : new() { var c = new T(); SceneBuilder.Set(c, "_object", value); return c; }
            // The loader shares a GameObject with LocationController, which the tests later reach
            // through GetComponent.
            var loader = SceneBuilder.Add<LocationController>("Location").gameObject.AddComponent<ObjectTypesLoader>();
            foreach (var (field, value) in new (string, object)[]
            {
                ("_objecttypesXmlUrl", SceneBuilder.Asset<StringValue>(("_defaultState", server.Url + "objecttype.php?x=1"))),
                ("_server", Container<IHttpServerContainer>(SceneBuilder.Asset<HttpServer>())), ("_isEditor", SceneBuilder.Asset<BoolReactiveStatefulValue>()),
                ("_activeLocationIdValue", SceneBuilder.Asset<IntReactiveStatefulValue>()), ("_editorCookieString", SceneBuilder.Asset<StringValue>()),
                ("_refreshQueries", SceneBuilder.Asset<LocationObjectsRefreshQueryReactiveStatelessValue>()),
                ("_bonuses", Container<global::VelroLix.Chat.Interfaces.JsActionReactiveValueSubscriberInterfaceInterfaceContainer>(SceneBuilder.Asset<global::VelroLix.Chat.JsActionReactiveStatelessValue>())),
            })
                SceneBuilder.Set(loader, field, value);
            return loader;
        }

        [Fact]
        public void AnUnreadableObjectTypesAnswerStillFinishesTheLoad()
        {
            // The server answers every request with a body that is not XML.
            using var server = new LocalServer(_ => "not xml");
            var loader = TypesLoader(server);
            var finished = false;
            // The load starts only once the controller's Id is set after Initialize; the callback
            // records that it finished.
            loader.Initialize(() => finished = true);
            loader.GetComponent<LocationController>().Id.Value = 7;

            RunUntil(() => finished);
            Assert.Equal(LoaderState.Loaded, loader.State);
            // The state is Loaded although no object types could be parsed.
            Assert.Null(loader._objectTypes.Value);
        }

        [Fact]
        public void TheHerosLocationNameIsItsOwnTitleNotThatOfANeighbourListedAfterIt()
        {
            var graph = Graph();
            graph.Value.RegisterLocation(7, new Vector2Int(0, 0));
            graph.Value.RegisterLocation(8, new Vector2Int(1, 0));
            // Both locations appear in one answer, with 8 listed after 7.
            using var server = new LocalServer(_ => "<root><location id=\"7\" title=\"Main square\"><objects/><period_object present=\"0\"/></location>"
                                                    + "<location id=\"8\" title=\"East road\"><objects/><period_object present=\"0\"/></location></root>");
            var loader = TypesLoader(server);
            var name = SceneBuilder.Asset<StringReactiveStatefulValue>();
            // The hero's location id is 7, so the name must come from location 7's entry.
            foreach (var (field, value) in new (string, object)[] { ("_mapGraph", graph), ("_locationNameValue", name),
                ("_heroLocationId", SceneBuilder.Asset<IntValue>(("_defaultState", 7))), ("_locationGlobalCoordinatesByIds", SceneBuilder.Asset<IntVector2IntDictionaryValue>(("_autoInitialized", true))) })
                SceneBuilder.Set(loader, field, value);
            loader.Initialize();
            loader.GetComponent<LocationController>().Id.Value = 7;

            RunUntil(() => loader.State == LoaderState.Loaded);
            Assert.Equal("Main square", name.Value);
        }

        [Fact]
        public void UnreadableEditorTypesAndActionsStillFinishTheLoad()
        {
            using var server = new LocalServer(_ => "not xml");
            var loader = TypesLoader(server);
            loader.Initialize();
            // In editor mode the loader also fetches editor types and actions; the request for
            // t=actions below shows the fetch was made.
            SceneBuilder.Get<BoolReactiveStatefulValue>(loader, "_isEditor").Publish(true);
            loader.GetComponent<LocationController>().Id.Value = 7;

            RunUntil(() => loader.State == LoaderState.Loaded);
            Assert.Contains(server.Requests, r => r.PathAndQuery.Contains("locobjectsxml.php?t=actions"));
            Assert.Null(loader._objectTypes.Value);
        }

        [Fact]
        public void AGridCellStandsAtItsHexagonsPixelPosition()
        {
            var cell = new global::VelroLix.FlashRewrittenClassStructure.locations.GridCellBase(2, 1);
            // The cell at column 2, row 1 is expected at pixel 150,33.
            Assert.Equal((150, 33), (cell.Px, cell.Py));
        }
    }
}

/*
 * Runs the client for the locations server while the game state is MainSquare, reading host, port
 * and credentials from the game model's XML. The control path is: connected, handshake sent;
 * handshake succeeded, status requested; status received, level loaded, then the current location
 * announced and the status dispatched. The locations.xml index and every parsed .map are kept
 * across level loads in locationIdToIndexEntry and locationIdToData, until a reload chat command
 * clears them. levelRequest numbers the level loads, so a reset or a newer load makes an older
 * coroutine drop its result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Prividex.Code.Abstractions.HttpLoader;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.AbstractClient;
using Prividex.Code.Modules.CacheBreaking.Abstractions;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using Prividex.Code.Modules.Locations.Client.Abstractions;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.EventsData;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData;
using Prividex.Code.Modules.Locations.EmergencyCatapulta.Abstractions;
using Prividex.Code.Modules.Locations.IncomingCommandsDispatching.Parsers;
using Prividex.Code.Modules.Locations.Main.Abstractions;
using Prividex.Code.Modules.Locations.OutgoingCommandsSending.Abstractions;
using Prividex.Code.Modules.LocationsEditor;
using Prividex.Code.Modules.LocationsEditor.BlocksParsers;
using UnityEngine;
using static Prividex.Code.Modules.Locations.Commons.LocationsProtocol;

namespace Prividex.Code.Modules.Locations.Main
{
    /// <summary>
    /// The locations module itself: while the game state is the map's it keeps the connection to the
    /// locations server (the host and port of the game model's params), sends the handshake, loads the
    /// level (the locations around the player's, each from its .map file) and hands every incoming
    /// command to the locations convergence's handlers.
    /// </summary>
    internal class LocationsController : AbstractClientController, ILocationsClientController, IGameStateChangeResponder,
        IReloadLocationsModuleChatCommandResponder, IEmergencyCatapulta
    {
        /// <summary>
        /// The module's own handlers and responders are asked from this convergence; game-wide
        /// services come from the inherited convergence.
        /// </summary>
        [SerializeField] private AbstractConvergence locationsConvergence;

        /// <summary>
        /// Filled by Run; the handshake on a later Connected state reads the user and auth ids from
        /// it.
        /// </summary>
        private LocationsParameters parameters;
        /// <summary>
        /// True from Run until the game state leaves MainSquare; the reload chat command does
        /// nothing while it is false.
        /// </summary>
        private bool isRunning;
        private ILocationsOutgoingCommandsSender sender;
        /// <summary>
        /// Null until a level has finished loading and again after a reset; map and change-location
        /// commands are ignored or not followed up while it is null.
        /// </summary>
        private LocationsLevelData levelData;
        /// <summary>
        /// Raised by each LoadLevel and each ResetLevel; a load coroutine publishes its level only
        /// if the counter still equals the number it started with.
        /// </summary>
        private int levelRequest;
        /// <summary>
        /// Index entries of locations.xml by id; null means the index has not been fetched yet.
        /// </summary>
        private Dictionary<int, XElement> locationIdToIndexEntry;
        /// <summary>
        /// Parsed .map files by location id; a location already here is not downloaded again by
        /// later level loads.
        /// </summary>
        private readonly Dictionary<int, LocationData> locationIdToData = new Dictionary<int, LocationData>();

        protected override void Awake()
        {
            base.Awake();
            locationsConvergence.Register(this);
            // Subscribed in Awake so the base client's connection and message events reach this
            // controller from the first connection on.
            OnConnectionStateChangeEvent += HandleConnectionStateChange;
            OnMessageArriveEvent += HandleMessage;
        }

        protected override void Start()
        {
            base.Start();
            // Used for the handshake, the status and map requests and nothing else.
            sender = locationsConvergence.Ask<ILocationsOutgoingCommandsSender>();
        }

        public void RespondToGameStateChange(GameStates stateWas, GameStates newGameState)
        {
            // Entering MainSquare always calls Run; any other state stops the module only if it
            // was running.
            if (newGameState == GameStates.MainSquare)
            {
                Run();
            }
            else if (isRunning)
            {
                isRunning = false;
                Disconnect();
                // ResetLevel also raises levelRequest, so a level load still in progress is
                // dropped.
                ResetLevel();
            }
        }

        public void RespondToReloadLocationModuleChatCommand()
        {
            if (!isRunning)
            {
                return;
            }

            // The level is loaded again from the files, not from what was kept.
            locationIdToIndexEntry = null;
            // With both caches emptied, the next LoadLevel fetches locations.xml and every .map
            // file anew.
            locationIdToData.Clear();
            Disconnect();
            ResetLevel();
            Run();
        }

        /// <summary>
        /// Same guard as the chat command: nothing happens when the module isn't running.
        /// </summary>
        public void EjectEject() => RespondToReloadLocationModuleChatCommand();

        private void Run()
        {
            // Params are read from root/left_frame/fv/param elements, each with a name and a
            // value; a missing element anywhere gives a null dictionary, and a repeated name makes
            // ToDictionary throw.
            var paramsByName = convergence.Ask<IGameModelProvider>().GetGameModel().RawData.Root?
                .Element("left_frame")?.Element("fv")?.Elements("param")
                .ToDictionary(param => param.Element("name")?.Value ?? "", param => param.Element("value")?.Value);
            // A missing name or a null dictionary both give null.
            string Param(string name) => paramsByName != null && paramsByName.TryGetValue(name, out var value) ? value : null;

            // A missing param parses as "0" (no "port" gives PortBinary 0); a value that isn't a
            // number makes Parse throw before the connection is attempted.
            parameters = new LocationsParameters
            {
                Host = Param("host"),
                PortBinary = int.Parse(Param("port") ?? "0"),
                UserId = int.Parse(Param("user_id") ?? "0"),
                AuthId = uint.Parse(Param("auth_id") ?? "0"),
                ActorArticuleId = int.Parse(Param("ActorId") ?? "0"),
                Gender = int.Parse(Param("gender") ?? "0"),
                Race = (Races) int.Parse(Param("race_id") ?? "0")
            };
            // Handlers get the parameters before the connection is started.
            locationsConvergence.AskAll<ILocationsParametersHandler>().ForEach(handler => handler.HandleLocationsParameters(parameters));

            isRunning = true;
            // A null protocol asks the socket for the binary connection, as on every platform but WebGL.
            ConnectAndMaintain(null, parameters.Host, parameters.PortBinary);
        }

        private void HandleConnectionStateChange(ClientConnectionState newState)
        {
            if (newState == ClientConnectionState.Connected)
            {
                // The reply comes back as a Handshake command in HandleMessage.
                sender.SendHandshake(parameters.UserId, parameters.AuthId);
            }
            else if (newState == ClientConnectionState.NotConnected)
            {
                // Losing the connection drops the level; handlers are told through ResetLevel.
                ResetLevel();
            }

            // Responders are told after the controller's own handling of the new state.
            locationsConvergence.AskAll<ILocationsClientConnectionStateChangeResponder>()
                .ForEach(responder => responder.RespondToLocationsConnectionStateChange(newState));
        }

        private void ResetLevel()
        {
            // Raised even when no level exists, so a load still running is dropped.
            levelRequest++;
            // Reset handlers are called only if a level had been delivered.
            if (levelData == null)
            {
                return;
            }

            levelData = null;
            locationsConvergence.AskAll<ILocationsResetHandler>().ForEach(handler => handler.HandleLocationsReset());
        }

        /// <summary>
        /// Each payload is a 4-byte sequence id, a 2-byte command id and the command's own bytes.
        /// </summary>
        private void HandleMessage(byte[] bytes)
        {
            // Raw responders get the whole message, ids included, before it is parsed.
            locationsConvergence.AskAll<ILocationsIncomingRawCommandsResponder>()
                .ForEach(responder => responder.RespondToLocationsIncomingRawCommand(bytes));

            // The command id is read right after the sequence id; the body is what follows both.
            var body = bytes.Skip(SeqIdLength + CommandIdLength).ToArray();
            switch ((CommandNames) BitConverter.ToInt16(bytes, SeqIdLength))
            {
                case CommandNames.Handshake:
                    // A failed handshake requests nothing more, so no level is loaded.
                    if (CommandHandshakeParser.Parse(body).IsSuccess)
                    {
                        sender.RequestStatus();
                    }
                    break;
                case CommandNames.Status:
                    var status = CommandStatusParser.Parse(body);
                    // The location change and the status dispatch wait for the level; if the load
                    // fails or is dropped, neither happens.
                    LoadLevel(status.LocationId, () =>
                    {
                        ChangeCurrentLocation(status.LocationId, status.CellInLocation);
                        Dispatch(status);
                    });
                    break;
                case CommandNames.Move:
                    Dispatch(CommandMoveParser.Parse(body));
                    break;
                case CommandNames.GetLocationMap:
                    var map = CommandGetLocationMapParser.Parse(body);
                    // A map arriving with no level is parsed but neither kept nor dispatched.
                    if (levelData == null)
                    {
                        return;
                    }
                    if (locationIdToData.TryGetValue(map.LocationId, out var mapLocation))
                    {
                        // The kept cells of a known location are replaced by the map's; a map of
                        // an uncached location is still dispatched.
                        mapLocation.CellsDatas = map.Cells.Select(CellData.Clone).ToArray();
                    }
                    Dispatch(map);
                    break;
                case CommandNames.ChangeLocation:
                    var change = CommandChangeLocationParser.Parse(body);
                    // Dispatched before the location changes, whatever its status.
                    Dispatch(change);
                    if (change.Status == CommandStatuses.Success && levelData != null)
                    {
                        // Only a successful change with a level loaded moves the player and loads
                        // the level around the new location.
                        ChangeCurrentLocation(change.LocationId, change.CellInLocation);
                        // The locations around the new one come in as the next level.
                        LoadLevel(change.LocationId, null);
                    }
                    break;
                case CommandNames.Event:
                    var commandEvent = CommandEventParser.Parse(body);
                    // The update is applied to the kept cells before the event is dispatched.
                    if (commandEvent.EventData is MapUpdateEventData update && levelData != null &&
                        locationIdToData.TryGetValue(update.LocationId, out var updatedLocation))
                    {
                        ApplyMapUpdate(updatedLocation, update.Cells);
                    }
                    Dispatch(commandEvent);
                    if (commandEvent.EventData is CeReloadEventData)
                    {
                        // Reload responders are asked from the game-wide convergence, after the
                        // event is dispatched.
                        convergence.AskAll<IClientEventReloadResponder>().ForEach(responder => responder.RespondToClientEventReload());
                    }
                    break;
            }
        }

        private void Dispatch<T>(T command)
        {
            // Handlers are looked up by T, the static type of the argument.
            locationsConvergence.AskAll<ILocationsIncomingCommandHandler<T>>().ForEach(handler => handler.HandleIncomingCommand(command));
        }

        private void ChangeCurrentLocation(int locationId, Vector2Int cellInLocation)
        {
            locationsConvergence.AskAll<ICurrentLocationChangeResponder>()
                .ForEach(responder => responder.RespondToCurrentLocationChange(locationId, cellInLocation));
        }

        /// <summary>
        /// Updates the kept cells as the processors say; the clients are cloned, so the handlers still
        /// read the update as it came.
        /// </summary>
        private static void ApplyMapUpdate(LocationData locationData, List<CellData> newCellsDatas)
        {
            // Works on a copy of the cells and assigns it back at the end; a location without
            // cells starts from an empty list.
            var cellsDatas = locationData.CellsDatas?.ToList() ?? new List<CellData>();
            foreach (var newCellData in newCellsDatas.Select(CellData.Clone))
            {
                // Cells are matched by their coordinates; null when the cell isn't kept yet.
                var cellData = cellsDatas.Find(data => data.CellInLocation == newCellData.CellInLocation);
                // The processors are tried in this order, and the first to return true has dealt
                // with the cell.
                if (MapUpdateProcessors.ProcessCaseWithoutCurrentCellData(newCellData, cellData, cellsDatas) ||
                    MapUpdateProcessors.ProcessCaseWithEmptyNewCellData(newCellData, cellData) ||
                    MapUpdateProcessors.ProcessOverwriteCase(newCellData, cellData))
                {
                    continue;
                }

                // Otherwise each client is added or deleted on its own.
                cellData.Status = newCellData.Status;
                foreach (var clientData in newCellData.Clients)
                {
                    // A client with the same id is removed first, so an update replaces it rather
                    // than adding it twice; for example client 7 with status Delete is removed and
                    // not added back.
                    cellData.Clients.RemoveAll(data => data.Id == clientData.Id);
                    if (clientData.Status != ClientStatuses.Delete)
                    {
                        // A client that stays is kept with status Add.
                        clientData.Status = ClientStatuses.Add;
                        cellData.Clients.Add(clientData);
                    }
                }
            }
            locationData.CellsDatas = cellsDatas.ToArray();
        }

        /// <summary>
        /// The level is the location and those within the neighbours' radius of it (their coordinates
        /// from the statics host's files/locations/locations.xml); once every .map has come, the
        /// handlers get the level data and the scope, and the maps of its locations are asked for.
        /// </summary>
        private void LoadLevel(int locationId, Action then)
        {
            // The incremented counter is this load's number; any later load or reset makes it
            // stale.
            StartCoroutine(Load(++levelRequest));

            IEnumerator Load(int request)
            {
                var staticsHostUrl = convergence.Ask<IStaticsHostUrlProvider>().GetStaticsHostUrl();
                var cacheBreakers = convergence.Ask<ICacheBreakersProvider>();
                var failed = false;
                // The index is fetched once, then the coroutine checks each frame until it is
                // loaded or an error is reported.
                if (locationIdToIndexEntry == null)
                {
                    convergence.Ask<IXmlLoader>().FetchAsync(staticsHostUrl + "files/locations/locations.xml",
                        document => locationIdToIndexEntry = document.Root.Elements("location").ToDictionary(element => (int) element.Attribute("id")),
                        error => failed = true, false);
                    while (locationIdToIndexEntry == null && !failed)
                    {
                        yield return null;
                    }
                }

                // An index error or an unknown location logs and ends the load; then is never run
                // and levelData stays as it was.
                if (failed || !locationIdToIndexEntry.TryGetValue(locationId, out var center))
                {
                    Debug.LogError($"Cannot find location {locationId} among the level's locations, sorry.");
                    yield break;
                }

                // The scope is a square around the centre in index coordinates, the centre
                // included: with a radius of 1 and a centre at (5,5) it takes x 4 to 6 and y 4 to
                // 6, up to nine locations.
                var scope = locationIdToIndexEntry.Values.Where(entry =>
                        Math.Abs((int) entry.Attribute("x") - (int) center.Attribute("x")) <= LocationsConstants.NeighbourLocationsRadius &&
                        Math.Abs((int) entry.Attribute("y") - (int) center.Attribute("y")) <= LocationsConstants.NeighbourLocationsRadius)
                    .ToList();
                var httpLoader = convergence.Ask<IHttpLoader>();
                // Only locations not yet parsed are requested.
                foreach (var entry in scope.Where(entry => !locationIdToData.ContainsKey((int) entry.Attribute("id"))))
                {
                    var id = (int) entry.Attribute("id");
                    httpLoader.Get(new GetOptions
                    {
                        urlWithoutCacheBreaker = $"{staticsHostUrl}files/locations/{id:D8}.map",
                        cacheBreaker = cacheBreakers.GetLocationCacheBreaker(id),
                        successBinaryHandler = bytes => locationIdToData[id] = ParseMap(entry, bytes),
                        errorHandler = error => failed = true
                    });
                }
                // Waits until every scope location is parsed or any download has failed.
                while (!failed && scope.Any(entry => !locationIdToData.ContainsKey((int) entry.Attribute("id"))))
                {
                    yield return null;
                }

                // A newer level request, a reset or a failed file drops this one.
                if (failed || request != levelRequest)
                {
                    yield break;
                }

                // The ids keep the order of the index entries.
                var scopedLocationsIds = scope.Select(entry => (int) entry.Attribute("id")).ToList();
                levelData = new LocationsLevelData { Locations = scopedLocationsIds.Select(id => locationIdToData[id]).ToArray() };
                // Level data goes out first, then the scope, then the caller's step, and the maps
                // are requested last, after levelData is set, so their replies are not ignored.
                locationsConvergence.AskAll<ILocationsLevelDataHandler>().ForEach(handler => handler.HandleLocationsLevelData(levelData));
                locationsConvergence.AskAll<ILocationsScopeChangeResponder>()
                    .ForEach(responder => responder.RespondToLocationsScopeChange(scopedLocationsIds.ToList()));
                then?.Invoke();
                scopedLocationsIds.ForEach(sender.RequestLocationMap);
            }
        }

        /// <summary>
        /// A .map is zlib-packed: a 4-byte count of the bytes that follow, then blocks, each a 4-byte
        /// length and that many bytes, the first its type (the editor's layout).
        /// </summary>
        private static LocationData ParseMap(XElement indexEntry, byte[] packedBytes)
        {
            // Id, coordinates and the lossless flag ("1" means a PNG image) come from the index
            // entry, not from the file.
            var locationData = new LocationData
            {
                Id = (int) indexEntry.Attribute("id"),
                LocationCoordinates = new Vector2Int((int) indexEntry.Attribute("x"), (int) indexEntry.Attribute("y")),
                IsTextureLossless = (string) indexEntry.Attribute("lossless") == "1"
            };

            using var stream = new MemoryStream();
            using (var inflaterInputStream = new InflaterInputStream(new MemoryStream(packedBytes)))
            {
                // The whole file is inflated into memory before reading.
                inflaterInputStream.CopyTo(stream);
            }
            stream.Position = 0;
            using var reader = new BinaryReader(stream);
            // A file that inflates to nothing gives a location with its index data only.
            if (stream.Length == 0)
            {
                return locationData;
            }

            // The leading count is skipped; the loop goes by the stream's length instead.
            reader.ReadUInt32();
            while (stream.Position < stream.Length)
            {
                // The block's length comes first; its first byte is its type and the rest its
                // data.
                var block = reader.ReadBytes((int) reader.ReadUInt32());
                var blockType = (BlockTypes) block[0];
                var blockBytes = block.Skip(1).ToArray();
                switch (blockType)
                {
                    case BlockTypes.Objects:
                    case BlockTypes.Animations:
                        var objectsDatas = ObjectsParser.ParseLocationsObjects(blockType, blockBytes);
                        objectsDatas.ForEach(data =>
                        {
                            // Each object is tagged with its location and with whether it came
                            // from the Animations block.
                            data.LocationId = locationData.Id;
                            data.IsConsideredAnimation = blockType == BlockTypes.Animations;
                        });
                        locationData.LocationsObjects.AddRange(objectsDatas);
                        break;
                    // Bit 7 of a cell's byte is its safety, the rest its viscosity: none is no way through.
                    case BlockTypes.Surface:
                        // One byte per cell, in cell-number order, placed by
                        // CellNumberToCellInLocation.
                        for (var i = 0; i < blockBytes.Length; i++)
                        {
                            var cellInLocation = LocationsUtils.CellNumberToCellInLocation(i);
                            // For byte 133 the viscosity is 5 and the cell is safe, so it gets
                            // SurfacePassable and Safe; byte 128 is safe with viscosity 0, so only
                            // Safe.
                            var viscosity = (byte) (blockBytes[i] & 127);
                            var isSafe = blockBytes[i] >= 128;
                            locationData.CellInLocationToViscosity[cellInLocation] = viscosity;
                            locationData.CellInLocationToSafety[cellInLocation] = isSafe;
                            locationData.CellInLocationToPassability[cellInLocation] =
                                (viscosity > 0 ? Passability.SurfacePassable : Passability.Nothing) | (isSafe ? Passability.Safe : Passability.Nothing);
                        }
                        break;
                    case BlockTypes.Level:
                        for (var i = 0; i < blockBytes.Length; i++)
                        {
                            // One level byte per cell, in the same cell-number order.
                            locationData.CellInLocationToLevel[LocationsUtils.CellNumberToCellInLocation(i)] = blockBytes[i];
                        }
                        break;
                    // 2 lets humans only through, 3 dwarves only, anything else both.
                    case BlockTypes.Behaviour:
                        for (var i = 0; i < blockBytes.Length; i++)
                        {
                            locationData.CellInLocationToAllowedRaces[LocationsUtils.CellNumberToCellInLocation(i)] = blockBytes[i] switch
                            {
                                2 => new List<Races> { Races.Human },
                                3 => new List<Races> { Races.Dwarf },
                                _ => new List<Races> { Races.Human, Races.Dwarf }
                            };
                        }
                        break;
                }
            }

            // Block types without a case are skipped.
            return locationData;
        }
    }
}

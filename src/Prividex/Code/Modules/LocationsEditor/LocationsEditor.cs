/*
 * Runs a location map editor. On Start it fetches cache breakers and the object-type, action and
 * action-icon lists, then downloads and inflates the location's .map file and parses its
 * length-prefixed blocks into a LocationData. It then draws the location's background, its
 * neighbours' tinted backgrounds, and one scene object plus one list entry for each object on the
 * current display layer. UI components reach the editor through the connector and call the public
 * and internal methods to select, move, add, delete and re-id objects, switch the display layer
 * and edit neighbours; selection, movement and bounds changes are passed on to the connector's
 * handlers. Save checks access cells, repacks the blocks in the layout Load reads, deflates them
 * and posts them to the main host. Initialize must finish before Load, and Load before Show,
 * because each step reads state the one before it filled in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.CacheBreaking.Abstractions;
using Prividex.Code.Modules.Locations.Backgrounds.Abstractions;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.Objects.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions;
using Prividex.Code.Modules.LocationsEditor.BlocksParsers;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Tilemaps;

namespace Prividex.Code.Modules.LocationsEditor
{
    /// <summary>
    /// Registers itself with the main convergence as the provider of the host URLs. All three host
    /// getters return the serialized mainHost value, and the object reports itself ready as soon as
    /// it wakes.
    /// </summary>
    internal class LocationsEditor
        : MonoBehaviour,
            IMainHostNameProvider,
            Prividex.Code.Common.Abstractions.IMainHostNameProvider,
            IStaticsHostUrlProvider,
            IMustReadyOnApplicationStart
    {
        [SerializeField]
        private AbstractConvergence mainConvergence;
        [SerializeField]
        private Tilemap backgroundsTilemap;
        [SerializeField]
        private Tilemap cloudsTilemap;
        [SerializeField]
        private Color neighboursBackgroundsTint;
        [SerializeField]
        private Tile cloudsTile;
        [SerializeField]
        private LocationsLayersMapping layersMapping;
        [SerializeField]
        private LocationsEditorConnector connector;
        [SerializeField]
        private LocationsEditorObjectEntry objectEntryPrefab;
        [SerializeField]
        private Transform objectsEntriesContainer;
        [SerializeField]
        private LocationsEditorDirectSelectionAndMovement directSelectionAndMovement;
        [SerializeField]
        private LocationsEditorNeighbours neighboursUIPrefab;
        /// <summary>
        /// The location being edited is this inspector value; Initialize copies it into locationId,
        /// and every URL and cache-breaker lookup uses that copy.
        /// </summary>
        [SerializeField]
        private int debugLocationId;
        // The hosts are settings: the game's (the map files, the statics and the save script) and the admin's.
        [SerializeField]
        private string mainHost = "http://test.game.example/";
        [SerializeField]
        private string adminkaHost = "http://test.game.example:476/";

        private int locationId;
        private string mainHostUrl;
        private IMessageDisplay messages;
        private IYesNoWindow yesNo;
        private IGlobalPreloader blocker;
        /// <summary>
        /// Holds the per-cell dictionaries and the object list that Load fills, the editing methods
        /// change, and Save writes back out.
        /// </summary>
        private LocationData locationData;
        /// <summary>
        /// Object types from the admin host, keeping only entries whose Hit_area is not 0. It stays
        /// null if that fetch fails, and Start checks for null to decide whether to go on.
        /// </summary>
        private List<LocationsEditorDataExtensionRoot.LocationsObjectType> locationsObjectsDataExtensions;

        private string adminkaHostUrl;
        /// <summary>
        /// Null when nothing is selected. The move, fps, layer and Kostyl methods read it without a
        /// null check, so they must only be called while an object is selected.
        /// </summary>
        private ILocationsObject selectedObject;
        private List<ILocationsObject> runningLocationsObjects;
        /// <summary>
        /// Kept in the same order as the entries' sibling order under objectsEntriesContainer,
        /// because entries are inserted at the index they are given in the hierarchy.
        /// </summary>
        private List<LocationsEditorObjectEntry> runningLocationsObjectsEntries;
        /// <summary>
        /// Top-left world corner of the location at coordinates (0, 0). Each object's world
        /// position is this corner plus its WorldRelativePosition.
        /// </summary>
        private Vector3Int locationWorldPosition;
        /// <summary>
        /// Maps each of the eight neighbour offsets to a location id, where 0 means no neighbour.
        /// Save indexes it by every offset in neighboursOrder, so any replacement map needs all
        /// eight keys.
        /// </summary>
        private Dictionary<Vector2Int, uint> neighboursLocationsIdsMap;
        /// <summary>
        /// Fixed order in which the eight neighbour ids are read from and written to the Neighbours
        /// block: row by row from (-1, -1) to (1, 1), skipping (0, 0).
        /// </summary>
        private Vector2Int[] neighboursOrder;

        private ILocationsObjectsFactory objectsFactory;
        private ITweener tweener;
        private bool drawAABB;
        /// <summary>
        /// Whole blocks of types Load does not handle, type byte included. Save writes them back
        /// unchanged after the blocks it builds itself.
        /// </summary>
        private List<byte[]> remainedBlocks;
        private List<ILocationsBackground> runningNeighboursBackgrounds;
        private ILocationsBackgroundsFactory backgroundsFactory;
        private ICacheBreakersProvider cacheBreakers;

        /// <summary>
        /// Null shows objects of every display layer; otherwise only objects whose type's
        /// EditorDisplayLayer matches this name are created.
        /// </summary>
        private string currentDisplayLayerName;

        public event Action OnReady;

        /// <summary>
        /// Always true, so anything waiting on this readiness is not held up; Awake fires OnReady
        /// right after registering.
        /// </summary>
        public bool IsReady => true;

        public void ReadyUp()
        {
            OnReady?.Invoke();
        }

        public string GetStaticsHostUrl() => GetMainHostUrl();

        public string GetMainHostUrl() => mainHost;

        public string GetHardcodedMainHostUrl() => GetMainHostUrl();

        /// <summary>
        /// Registering in Awake makes this component available through the convergence before the
        /// scene's Start methods ask for it.
        /// </summary>
        private void Awake()
        {
            mainConvergence.Register(this);
            ReadyUp();
        }

        private IEnumerator Start()
        {
            // Waits one frame, so the other components have had their Awake and Start calls before
            // Initialize asks the convergence for their services.
            yield return null;
            yield return StartCoroutine(Initialize());
            // Without the object-type list Load can't filter the map's objects, so the editor
            // stops after the error message Initialize showed.
            if (locationsObjectsDataExtensions == null)
            {
                yield break;
            }
            yield return StartCoroutine(Load());
            yield return StartCoroutine(Show());
        }

        /// <summary>
        /// Sets up empty state, asks the convergence for its services, waits for the cache
        /// breakers, then fetches three XML lists one after another. Each list is handed to the
        /// connector's matching handlers.
        /// </summary>
        private IEnumerator Initialize()
        {
            locationId = debugLocationId;
            runningLocationsObjects = new List<ILocationsObject>();
            runningLocationsObjectsEntries = new List<LocationsEditorObjectEntry>();
            remainedBlocks = new List<byte[]>();
            // The new LocationData starts with no objects. The loop below fills every cell, so
            // later lookups by cell, including the ones Save makes, always find a key even if the
            // map has no matching block.
            locationData = new LocationData { Id = locationId };
            // The same corner that CreateLocationsObject computes from the tilemap's grid when it
            // places each object.
            locationWorldPosition = LocationsUtils.LocationCoordinatesToLocationWorldTopLeftCorner(
                Vector2Int.zero,
                backgroundsTilemap.layoutGrid
            );
            runningNeighboursBackgrounds = new List<ILocationsBackground>();
            neighboursLocationsIdsMap = new Dictionary<Vector2Int, uint>();
            neighboursOrder = new[]
            {
                new Vector2Int(-1, -1),
                new Vector2Int(0, -1),
                new Vector2Int(1, -1),
                new Vector2Int(-1, 0),
                new Vector2Int(1, 0),
                new Vector2Int(-1, 1),
                new Vector2Int(0, 1),
                new Vector2Int(1, 1)
            };
            // Every offset starts at 0 (no neighbour), so a map without a Neighbours block shows
            // none and saves eight zero ids.
            foreach (var offset in neighboursOrder)
            {
                neighboursLocationsIdsMap[offset] = 0;
            }

            // Defaults for each cell are viscosity 0, level 0, not safe and no allowed races.
            // Surface, Level and Behaviour blocks overwrite these values when Load finds them.
            for (var i = 0; i < LocationsConstants.CellsPerLocationCount; i++)
            {
                var cellInLocation = LocationsUtils.CellNumberToCellInLocation(i);
                locationData.CellInLocationToViscosity[cellInLocation] = 0;
                locationData.CellInLocationToLevel[cellInLocation] = 0;
                locationData.CellInLocationToSafety[cellInLocation] = false;
                locationData.CellInLocationToAllowedRaces[cellInLocation] = new List<Races>();
            }

            // Lets UI components behind the connector call back into this editor.
            connector.EditorInstance = this;

            mainHostUrl = GetMainHostUrl();
            adminkaHostUrl = adminkaHost;
            messages = mainConvergence.Ask<IMessageDisplay>();
            yesNo = mainConvergence.Ask<IYesNoWindow>();
            blocker = mainConvergence.Ask<IGlobalPreloader>();
            objectsFactory = mainConvergence.Ask<ILocationsObjectsFactory>();
            backgroundsFactory = mainConvergence.Ask<ILocationsBackgroundsFactory>();
            tweener = mainConvergence.Ask<ITweener>();
            cacheBreakers = mainConvergence.Ask<ICacheBreakersProvider>();
            directSelectionAndMovement.Run(runningLocationsObjects);
            // The localization provider is readied here by a cast to IReady, so it has to
            // implement that interface.
            var localizationInternalProvider = mainConvergence.Ask<IInternalLocalizationProvider>();
            ((IReady)localizationInternalProvider).ReadyUp();

            // The preloader is held for as long as the cache breakers take. The loop below polls
            // each frame until either callback clears the updating flag; success also sets the
            // success flag.
            blocker.LoadBegin();
            var cacheBreakersUpdating = true;
            var cacheBreakersSuccess = false;
            cacheBreakers.UpdateLocationsCacheBreakers(
                () =>
                {
                    cacheBreakersUpdating = false;
                    cacheBreakersSuccess = true;
                },
                () =>
                {
                    cacheBreakersUpdating = false;
                }
            );
            while (cacheBreakersUpdating)
            {
                yield return null;
            }
            blocker.LoadEnd();
            // On failure the rest of Initialize is skipped and the object-type list stays null,
            // so Start stops before Load and Show.
            if (!cacheBreakersSuccess)
            {
                mainConvergence.Ask<IMessageDisplay>().ShowMessage("Ошибка загрузки кеш-брейкеров.");
                yield break;
            }

            // The three fetches below run in order: object types, actions, action icons. Only a
            // failure of the first one stops the editor, through the null check in Start.
            var xmlLoader = mainConvergence.Ask<IXmlLoader>();

            // Fetches one XML document, waits for it, then passes it to the handler. The blocker
            // is ended on both paths; on error the handler is skipped and Initialize goes on.
            IEnumerator LoadAndDeserialize(string url, Action<XDocument> handler)
            {
                XDocument xDocument = null;
                var isFailed = false;
                blocker.LoadBegin();
                xmlLoader.FetchAsync(
                    url,
                    document =>
                    {
                        xDocument = document;
                    },
                    error =>
                    {
                        messages.ShowMessage($"Ошибка запроса {url}\n\rОшибка: {error}");
                        blocker.LoadEnd();
                        isFailed = true;
                    }
                );
                // Polls every frame until the document arrives or the error callback sets
                // isFailed. On error, the error callback has already ended the blocker.
                while (xDocument == null)
                {
                    if (isFailed)
                    {
                        yield break;
                    }
                    yield return null;
                }
                handler(xDocument);
                blocker.LoadEnd();

                yield break;
            }

            // The type list is filtered to entries with a nonzero Hit_area. Load later drops map
            // objects whose TypeId matches none of the kept entries.
            yield return StartCoroutine(
                LoadAndDeserialize(
                    $"{adminkaHostUrl}mods/scripts/locobjectsxml.php?t=objecttype&u={locationId}",
                    xDocument =>
                    {
                        locationsObjectsDataExtensions = xDocument.Root
                            .Deserialize<LocationsEditorDataExtensionRoot>()
                            .LocationsObjectsTypes;
                        locationsObjectsDataExtensions = locationsObjectsDataExtensions.FindAll(
                            type => type.Hit_area != 0
                        );
                        connector
                            .GetHandlers<ILocationsObjectsDataExtensionsHandler>()
                            .ForEach(
                                handler =>
                                    handler.HandleLocationsObjectsDataExtensions(
                                        locationsObjectsDataExtensions
                                    )
                            );
                    }
                )
            );

            // Actions are only passed on to the IActionsDatasHandler handlers; the editor keeps no
            // copy.
            yield return StartCoroutine(
                LoadAndDeserialize(
                    $"{adminkaHostUrl}mods/scripts/locobjectsxml.php?t=actions&u={locationId}",
                    xDocument =>
                    {
                        List<LocationsEditorActionData> actions = xDocument.Root
                            .Deserialize<LocationsEditorActionsRoot>()
                            .Actions;
                        connector
                            .GetHandlers<IActionsDatasHandler>()
                            .ForEach(handler => handler.HandleActionsDatas(actions));
                    }
                )
            );

            // The icon list is passed to the IActionsIconsDatasHandler handlers in the same way.
            yield return StartCoroutine(
                LoadAndDeserialize(
                    $"{adminkaHostUrl}files/admin/localization/xml/ru/actionicons.xml",
                    xDocument =>
                    {
                        List<LocationsEditorActionIconData> actionsIcons = xDocument.Root
                            .Deserialize<LocationsEditorActionsIconsRoot>()
                            .ActionsIcons;
                        connector
                            .GetHandlers<IActionsIconsDatasHandler>()
                            .ForEach(
                                handler => handler.HandleActionsIconsDatas(actionsIcons)
                            );
                    }
                )
            );
            yield break;
        }

        /// <summary>
        /// Downloads and parses the location's map file. A failed download is handled through a
        /// yes/no dialog. In every case the ILocationDataHandler handlers receive locationData at
        /// the end.
        /// </summary>
        private IEnumerator Load()
        {
            blocker.LoadBegin();
            // The cache breaker is added to the query string so a changed map file is fetched
            // again, not served from a cache.
            var adminkaCacheBreaker = cacheBreakers.GetLocationCacheBreaker(locationId);
            // The D8 format zero-pads the id to eight digits; for example, location 42 requests
            // files/locations/00000042.map.
            using var request = UnityWebRequest.Get(
                $"{mainHostUrl}files/locations/{locationId:D8}.map?cb={adminkaCacheBreaker}"
            );
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                LoadEditorBlocksFromPackedFile(request);
                blocker.LoadEnd();
            }
            else
            {
                // A failed download may just mean the location has no file yet, so the user is
                // asked. The coroutine waits below until one of the two answers sets the flag.
                var yesNoIsSelectionMade = false;
                blocker.LoadEnd();
                yesNo.Show(
                    $"Локация {locationId} новая?",
                    "Да, новая",
                    "Нет, существующая",
                    () =>
                    {
                        messages.ShowMessage("Тогда всё ок. Хорошего дня!");
                        // A new location opens every cell to both races, so a later Save writes 0
                        // for each cell in the Behaviour block.
                        for (var i = 0; i < LocationsConstants.CellsPerLocationCount; i++)
                        {
                            var cellInLocation = LocationsUtils.CellNumberToCellInLocation(i);
                            locationData.CellInLocationToAllowedRaces[cellInLocation].Add(
                                Races.Human
                            );
                            locationData.CellInLocationToAllowedRaces[cellInLocation].Add(
                                Races.Dwarf
                            );
                        }
                        yesNoIsSelectionMade = true;
                    },
                    () =>
                    {
                        // On the "existing" answer the races stay empty. A Save then writes 0
                        // (both races) for those cells.
                        messages.ShowMessage(
                            "Значит, что-то пошло не так при скачивании .map файла локации, сорян.\n\r"
                            + "Дальнейшая работа может привести к потере данных.\n\r"
                            + "Попробуйте перезапустить редактор."
                        );
                        yesNoIsSelectionMade = true;
                    }
                );
                while (!yesNoIsSelectionMade)
                {
                    yield return null;
                }
            }
            // Runs after both the success and the failure path, so handlers always get a
            // LocationData, even if it holds only the Initialize defaults.
            connector.GetHandlers<ILocationDataHandler>().ForEach(handler => handler.HandleLocationData(locationData));


            // File layout after inflating: a uint32 total length that must equal the bytes left
            // after it, then blocks that each hold a uint32 length, a type byte and that many
            // bytes minus one of payload. Parsing writes straight into locationData and the
            // neighbours map.
            void LoadEditorBlocksFromPackedFile(UnityWebRequest unityWebRequest)
            {
                // A missing response body is treated as an empty byte array.
                var packedBytes = unityWebRequest.downloadHandler.data ?? Array.Empty<byte>();
                using var stream = new MemoryStream();
                {
                    using var memoryStream = new MemoryStream(packedBytes);
                    using var inflaterInputStream = new InflaterInputStream(memoryStream);
                    inflaterInputStream.CopyTo(stream);
                    // The inflated bytes are read back from the start of the buffer.
                    stream.Position = 0;
                    using (var reader = new BinaryReader(stream))
                    {
                        this.Trace("Read:", BytesAvailableFor(stream));

                        // An empty inflated file leaves every default from Initialize in place.
                        if (BytesAvailableFor(stream) == 0)
                        {
                            return;
                        }

                        // The declared length must match the rest of the stream exactly; a
                        // mismatch throws and ends Load's coroutine before the handlers are told.
                        var blocksBytesLength = reader.ReadUInt32();
                        if (blocksBytesLength != BytesAvailableFor(stream))
                        {
                            throw new Exception();
                        }

                        while (BytesAvailableFor(stream) > 0)
                        {
                            // Each block is copied out whole, so its type byte and payload are
                            // read from a separate stream and the outer position moves past the
                            // block either way.
                            var blockBytesLength = reader.ReadUInt32();
                            var blockBytes = reader.ReadBytes((int)blockBytesLength);

                            using var stream2 = new MemoryStream(blockBytes);
                            using var reader2 = new BinaryReader(stream2);
                            var blockType = (BlockTypes)reader2.ReadByte();
                            switch (blockType)
                            {
                                // Objects and Animations blocks share one parser. They differ only
                                // in the IsConsideredAnimation flag, which InnerSave uses to split
                                // the objects back into the two blocks.
                                case BlockTypes.Objects:
                                case BlockTypes.Animations:
                                {
                                    var locationsObjectDatas = ObjectsParser.ParseLocationsObjects(
                                        blockType,
                                        reader2.ReadBytes((int)BytesAvailableFor(stream2))
                                    );
                                    // Keeps only objects whose TypeId matches a loaded type.
                                    // Dropped objects never reach LocationsObjects, so they are
                                    // not in the file a later Save writes.
                                    locationsObjectDatas = locationsObjectDatas.FindAll(
                                        data =>
                                        {
                                            return locationsObjectsDataExtensions.Exists(
                                                type => type.TypeId == data.TypeId
                                            );
                                        }
                                    );
                                    locationsObjectDatas.ForEach(
                                        data =>
                                            data.IsConsideredAnimation =
                                                blockType == BlockTypes.Animations
                                    );
                                    locationData.LocationsObjects.AddRange(locationsObjectDatas);
                                    break;
                                }
                                // One byte per cell. Values of 128 and above mark a safe cell, and
                                // the remaining 7 bits are the viscosity; for example, 130 gives
                                // safe with viscosity 2, while 5 gives not safe with viscosity 5.
                                case BlockTypes.Surface:
                                {
                                    var surfaceData = reader2.ReadBytes(
                                        (int)BytesAvailableFor(stream2)
                                    );
                                    // On a wrong byte count the message is shown and the cells
                                    // keep the Initialize defaults of viscosity 0 and not safe.
                                    if (
                                        surfaceData.Length
                                        != LocationsConstants.CellsPerLocationCount
                                    )
                                    {
                                        mainConvergence
                                            .Ask<IMessageDisplay>()
                                            .ShowMessage(
                                                "Неверное количество клеток в данных вязкости. "
                                                    + "Пожалуйста, отредактируйте вязкость и сохраните файл."
                                            );
                                        break;
                                    }

                                    for (
                                        var i = 0;
                                        i < LocationsConstants.CellsPerLocationCount;
                                        i++
                                    )
                                    {
                                        var b = surfaceData[i];
                                        var cellInLocation = LocationsUtils.CellNumberToCellInLocation(
                                            i
                                        );
                                        locationData.CellInLocationToSafety[cellInLocation] =
                                            b >= 128;
                                        locationData.CellInLocationToViscosity[cellInLocation] =
                                            b < 128 ? b : (byte)(b - 128);
                                    }

                                    break;
                                }
                                // One level byte per cell, copied as it is. On a wrong count the
                                // levels stay 0 from Initialize.
                                case BlockTypes.Level:
                                {
                                    var surfaceData = reader2.ReadBytes(
                                        (int)BytesAvailableFor(stream2)
                                    );
                                    if (
                                        surfaceData.Length
                                        != LocationsConstants.CellsPerLocationCount
                                    )
                                    {
                                        mainConvergence
                                            .Ask<IMessageDisplay>()
                                            .ShowMessage(
                                                "Неверное количество клеток в данных ограничений по уровню. "
                                                    + "Пожалуйста, отредактируйте ограничения по уровню и сохраните файл."
                                            );
                                        break;
                                    }

                                    for (
                                        var i = 0;
                                        i < LocationsConstants.CellsPerLocationCount;
                                        i++
                                    )
                                    {
                                        var b = surfaceData[i];
                                        var cellInLocation = LocationsUtils.CellNumberToCellInLocation(
                                            i
                                        );
                                        locationData.CellInLocationToLevel[cellInLocation] = b;
                                    }

                                    break;
                                }
                                // Eight uint32 ids in neighboursOrder, 4 bytes each, for 32
                                // payload bytes. Any bytes left in the block are ignored.
                                case BlockTypes.Neighbours:
                                {
                                    foreach (var neighbourOffset in neighboursOrder)
                                        neighboursLocationsIdsMap[neighbourOffset] =
                                            reader2.ReadUInt32();
                                    break;
                                }
                                // One byte per cell: 0 allows both races, 2 only Human and 3 only
                                // Dwarf. Any other value allows both races and is reported.
                                case BlockTypes.Behaviour:
                                {
                                    var surfaceData = reader2.ReadBytes(
                                        (int)BytesAvailableFor(stream2)
                                    );
                                    if (
                                        surfaceData.Length
                                        != LocationsConstants.CellsPerLocationCount
                                    )
                                    {
                                        mainConvergence
                                            .Ask<
                                            IMessageDisplay
                                        >()
                                            .ShowMessage(
                                                "Неверное количество клеток в данных "
                                                    + "расовой проходимости. "
                                                    + "Пожалуйста, отредактируйте расовую "
                                                    + "проходимость и сохраните файл."
                                            );
                                        // With a wrong byte count every cell falls back to both
                                        // races.
                                        for (
                                            var i = 0;
                                            i < LocationsConstants.CellsPerLocationCount;
                                            i++
                                        )
                                        {
                                            var cellInLocation = LocationsUtils
                                                .CellNumberToCellInLocation(i);
                                            locationData.CellInLocationToAllowedRaces[
                                                cellInLocation
                                            ].Add(Races.Human);
                                            locationData.CellInLocationToAllowedRaces[
                                                cellInLocation
                                            ].Add(Races.Dwarf);
                                        }
                                    }
                                    else
                                    {
                                        for (
                                            var i = 0;
                                            i < LocationsConstants.CellsPerLocationCount;
                                            i++
                                        )
                                        {
                                            var b = surfaceData[i];
                                            var cellInLocation = LocationsUtils
                                                .CellNumberToCellInLocation(i);
                                            // The list is created fresh for each cell, so every
                                            // cell with an unknown code produces its own message
                                            // naming just that cell.
                                            var disallowedCells =
                                                new List<Vector2Int>();
                                            switch (b)
                                            {
                                                case 0:
                                                    locationData.CellInLocationToAllowedRaces[
                                                        cellInLocation
                                                    ].Add(Races.Human);
                                                    locationData.CellInLocationToAllowedRaces[
                                                        cellInLocation
                                                    ].Add(Races.Dwarf);
                                                    break;
                                                case 2:
                                                    locationData.CellInLocationToAllowedRaces[
                                                        cellInLocation
                                                    ].Add(Races.Human);
                                                    break;
                                                case 3:
                                                    locationData.CellInLocationToAllowedRaces[
                                                        cellInLocation
                                                    ].Add(Races.Dwarf);
                                                    break;
                                                // Unknown codes, such as 1 or 4, are still stored as
                                                // both races, so a Save rewrites those cells as 0.
                                                default:
                                                    disallowedCells.Add(
                                                        cellInLocation
                                                    );
                                                    locationData.CellInLocationToAllowedRaces[
                                                        cellInLocation
                                                    ].Add(Races.Human);
                                                    locationData.CellInLocationToAllowedRaces[
                                                        cellInLocation
                                                    ].Add(Races.Dwarf);
                                                    break;
                                            }

                                            if (disallowedCells.Count > 0)
                                            {
                                                mainConvergence
                                                    .Ask<
                                                        IMessageDisplay
                                                    >()
                                                    .ShowMessage(
                                                        $"Клетки {string.Join(", ", disallowedCells)} "
                                                            + "имеют некорректную расовую проходимость. "
                                                            + "Пожалуйста, используя режим "
                                                            + "редактирования расовой проходимости "
                                                            + "проверьте значения в клетках, измените их, "
                                                            + "если нужно, и сохраните файл."
                                                    );
                                            }
                                        }
                                    }

                                    break;
                                }
                                // Unknown block types are kept as raw bytes for InnerSave to copy
                                // back.
                                default:
                                    remainedBlocks.Add(blockBytes);
                                    break;
                            }
                        }
                    }
                }
            }


            // Bytes left between the stream's current position and its end.
            long BytesAvailableFor(Stream stream)
            {
                return stream.Length - stream.Position;
            }
        }

        /// <summary>
        /// Draws the location's own background at global cell (0, 0), then the neighbours'
        /// backgrounds and the objects. It finishes in the same frame.
        /// </summary>
        private IEnumerator Show()
        {
            var background = backgroundsFactory.TakeFromFactory(
                new LocationsBackgroundRunData
                {
                    CacheBreaker = cacheBreakers.GetLocationCacheBreaker(locationId),
                    BackgroundsTilemap = backgroundsTilemap,
                    CloudsTilemap = cloudsTilemap,
                    MainConvergence = mainConvergence,
                    CoroutineMonoBehaviour = this,
                    Id = locationId,
                    Clouds = cloudsTile,
                    Tweener = tweener,
                    GlobalCellOfLocation = new Vector3Int(0, 0, 0)
                }
            );
            background.Activate(0);

            // Neighbours are drawn before the objects are created.
            ShowNeighbours();
            CreateLocationsObjects();
            yield break;
        }

        /// <summary>
        /// Creates objects sorted by TypeId, so list entries of the same type sit together. Objects
        /// hidden by the display layer are skipped without using up an entry index.
        /// </summary>
        private void CreateLocationsObjects()
        {
            var locationsObjectsDatas = locationData.LocationsObjects.OrderBy(data => data.TypeId).ToArray();
            // Counts only the created objects, so each new entry's sibling index matches its index
            // in runningLocationsObjectsEntries.
            var entryIndex = 0;
            foreach (var locationsObjectData in locationsObjectsDatas)
            {
                var typeData = GetLocationsObjectTypeData(locationsObjectData);
                if (!ShouldObjectBeVisibleOnCurrentDisplayLayer(typeData))
                {
                    continue;
                }

                CreateLocationsObject(locationsObjectData, typeData, entryIndex);
                entryIndex++;
            }
        }

        /// <summary>
        /// Finds the loaded type for an object. An object with TypeId 0 is matched by its own Id
        /// instead; for example, TypeId 0 and Id 15 looks for type 15. Returns null if nothing
        /// matches.
        /// </summary>
        private LocationsEditorDataExtensionRoot.LocationsObjectType GetLocationsObjectTypeData(
            LocationsObjectData objectData
        )
        {
            return locationsObjectsDataExtensions.Find(
                type =>
                {
                    return type.TypeId
                        == (
                            objectData.TypeId != 0
                                ? objectData.TypeId
                                : objectData.Id
                        );
                }
            );
        }

        /// <summary>
        /// Returns the current neighbour backgrounds to the factory before drawing new ones, so
        /// repeated calls after the neighbours UI changes the map don't stack backgrounds.
        /// </summary>
        private void ShowNeighbours()
        {
            runningNeighboursBackgrounds.ForEach(background => backgroundsFactory.ReturnToFactory(background)
            );
            runningNeighboursBackgrounds.Clear();
            foreach (var (offset, neighbourLocationId) in neighboursLocationsIdsMap)
            {
                if (neighbourLocationId == 0)
                {
                    continue;
                }

                // Each neighbour is placed one location away in its offset's direction. With
                // CellsPerLocation (W, H), the offset (1, -1) becomes global cell (W, -H, 0).
                var neighbourBackground = backgroundsFactory.TakeFromFactory(
                    new LocationsBackgroundRunData
                    {
                        CacheBreaker = cacheBreakers.GetLocationCacheBreaker((int)neighbourLocationId),
                        TileColor = neighboursBackgroundsTint,
                        BackgroundsTilemap = backgroundsTilemap,
                        CloudsTilemap = cloudsTilemap,
                        MainConvergence = mainConvergence,
                        CoroutineMonoBehaviour = this,
                        Id = (int)neighbourLocationId,
                        Clouds = cloudsTile,
                        Tweener = tweener,
                        GlobalCellOfLocation = (Vector3Int)Vector2Int.Scale(
                            offset,
                            LocationsConstants.CellsPerLocation
                        )
                    }
                );
                neighbourBackground.Activate(0);
                runningNeighboursBackgrounds.Add(neighbourBackground);
            }
        }

        /// <summary>
        /// Only objects created for the current display layer can be selected; any other id throws.
        /// Handlers are told only after selectedObject is set.
        /// </summary>
        public void SelectObject(int id)
        {
            var locationsObject = runningLocationsObjects.Find(
                loObject => loObject.Id == id
            );
            if (locationsObject == null)
            {
                throw new Exception($"Cannot find Locations Object with id {id}");
            }
            selectedObject = locationsObject;

            connector
                .GetHandlers<IObjectSelectionHandler>()
                .ForEach(
                    handler => handler.HandleObjectSelection(locationsObject)
                );
        }

        /// <summary>
        /// Also called before deletes, re-ids and hidden-layer switches, so handlers drop the
        /// selection before the object changes or goes away.
        /// </summary>
        public void DeselectSelectedObject()
        {
            selectedObject = null;

            connector
                .GetHandlers<ISelectedObjectDeselectionHandler>()
                .ForEach(
                    handler =>
                        handler.HandleSelectedObjectDeselection()
                );
        }

        /// <summary>
        /// Changes the data first, then moves the scene object to match it, then tells the
        /// position-change handlers.
        /// </summary>
        public void MoveSelectedObjectByDelta(Vector2Int deltaPosition)
        {
            var objectData = selectedObject.LocationsObjectData;
            objectData.WorldRelativePosition += deltaPosition;
            UpdateSelectedObjectPosition();

            connector
                .GetHandlers<ISelectedObjectPositionChangeHandler>()
                .ForEach(
                    handler =>
                        handler.HandleSelectedObjectPositionChange()
                );
        }

        /// <summary>
        /// Shifts the pivot offset and the position by the same delta, so the difference between
        /// them stays the same. UpdatePivot runs before the object is moved.
        /// </summary>
        public void MoveSelectedObjectPivotByDelta(Vector2Int deltaPosition)
        {
            var objectData = selectedObject.LocationsObjectData;
            objectData.PivotOffset += deltaPosition;
            objectData.WorldRelativePosition += deltaPosition;
            selectedObject.UpdatePivot();

            UpdateSelectedObjectPosition();

            connector
                .GetHandlers<ISelectedObjectPositionChangeHandler>()
                .ForEach(
                    handler =>
                        handler.HandleSelectedObjectPositionChange()
                );
        }

        /// <summary>
        /// Sets an absolute position relative to the location corner, not a world position.
        /// </summary>
        public void MoveSelectedObject(Vector2Int position)
        {
            selectedObject.LocationsObjectData.WorldRelativePosition = new Vector2Int(
                position.x,
                position.y
            );
            UpdateSelectedObjectPosition();

            connector
                .GetHandlers<ISelectedObjectPositionChangeHandler>()
                .ForEach(
                    handler =>
                        handler.HandleSelectedObjectPositionChange()
                );
        }

        /// <summary>
        /// Stores the rate on the data, then lets the running object apply it.
        /// </summary>
        public void SetSelectedObjectFps(int fps)
        {
            selectedObject.LocationsObjectData.Fps = fps;
            selectedObject.UpdateFps();
        }

        /// <summary>
        /// Converts the data's location-relative position to a world cell using the corner worked
        /// out in Initialize.
        /// </summary>
        private void UpdateSelectedObjectPosition()
        {
            var objectData = selectedObject.LocationsObjectData;
            var globalPosition = (
                locationWorldPosition + (Vector3Int)objectData.WorldRelativePosition
            );
            selectedObject.MoveTo(globalPosition);
        }

        /// <summary>
        /// Takes a running object from the factory, places it, and creates its list entry at
        /// entryIndex. The object's data is shared with locationData, so edits through the running
        /// object's data change what Save writes.
        /// </summary>
        private void CreateLocationsObject(
            LocationsObjectData objectData,
            ILocationsObjectTypeData typeData,
            int entryIndex
        )
        {
            Vector3 position;
            // World position is the location corner plus the object's relative x, y and z, then
            // rounded to whole cells.
            position = LocationsUtils.LocationCoordinatesToLocationWorldTopLeftCorner(
                new Vector2Int(0, 0),
                backgroundsTilemap.layoutGrid
            );
            var objectPosition = position;
            position =
                objectPosition
                + new Vector3(
                    objectData.WorldRelativePosition.x,
                    objectData.WorldRelativePosition.y,
                    objectData.WorldRelativeZ
                );
            // The object's cache breaker is looked up by its type's Hit_area, or by 0 when the
            // type is unknown.
            var locationsObject = objectsFactory.TakeFromFactory(
                new LocationsObjectRunData
                {
                    CacheBreaker = cacheBreakers.GetLocationsObjectCacheBreaker(typeData?.Hit_area ?? 0),
                    Position = Vector3Int.RoundToInt(position),
                    Tweener = tweener,
                    LocationsObjectData = objectData,
                    LayersMapping = layersMapping,
                    DelayFactor = 0,
                    LocationsObjectDataExtension = typeData
                }
            );
            // New objects take the current bounds setting, so objects created after a toggle match
            // the ones already drawn.
            locationsObject.DrawAABB = drawAABB;
            runningLocationsObjects.Add(locationsObject);

            // The entry is placed at the same index in the hierarchy and in the list, so both stay
            // in the same order.
            var objectEntry = Instantiate(objectEntryPrefab, objectsEntriesContainer);
            objectEntry.transform.SetSiblingIndex(entryIndex);
            objectEntry.Run(
                objectData.Id,
                objectData.TypeId,
                typeData?.Title ?? "(X)"
            );
            runningLocationsObjectsEntries.Insert(entryIndex, objectEntry);
        }

        /// <summary>
        /// Refuses to save while any object has an access cell with viscosity 0; the message lists
        /// each such cell once, since they are collected in a set. Otherwise it starts the upload
        /// coroutine.
        /// </summary>
        public void Save()
        {
            var onWrongObjectsCells = new HashSet<Vector2Int>();
            foreach (var objectData in locationData.LocationsObjects)
            {
                foreach (var cellInLocation in objectData.AccessCells)
                {
                    // Every access cell must be a key in the per-cell dictionaries, which
                    // Initialize filled for the location's own cells.
                    if (locationData.CellInLocationToViscosity[cellInLocation] == 0)
                    {
                        onWrongObjectsCells.Add(cellInLocation);
                    }
                }
            }

            if (onWrongObjectsCells.Count > 0)
            {
                messages.ShowMessage(
                    $"Некоторые клетки доступа непроходимы:\r\n"
                        + $"{String.Join(", ", onWrongObjectsCells.Select(cell => $"({cell.x}, {cell.y})"))}.\r\n"
                        + $"Сохранение отменено. Пожалуйста, исправьте и сохраните снова."
                );
            }
            else
            {
                StartCoroutine(InnerSave());
            }
        }

        /// <summary>
        /// Builds the blocks in the order Animations, Objects, Surface, Level, Behaviour,
        /// Neighbours, then the kept unknown blocks. It prefixes the total length, deflates the
        /// result, posts it, and reports the server's answer. The preloader is held for the whole
        /// upload.
        /// </summary>
        private IEnumerator InnerSave()
        {
            blocker.LoadBegin();
            var blocksBytesList = new List<byte>();

            // Objects are split back into the two blocks by the flag Load set. Objects added in
            // the editor have the flag false and go into the Objects block.
            var staticObjectsDatas = new List<LocationsObjectData>();
            var animationsDatas = new List<LocationsObjectData>();
            foreach (var objectData in locationData.LocationsObjects)
            {
                var objectsGroup = objectData.IsConsideredAnimation
                    ? animationsDatas
                    : staticObjectsDatas;
                objectsGroup.Add(objectData);
            }

            // Each block's length counts its type byte plus its payload. An empty group writes no
            // block at all.
            if (animationsDatas.Count > 0)
            {
                List<byte> animationsBytesList;

                animationsBytesList = new List<byte>
                {
                    (byte)BlockTypes.Animations
                };
                animationsBytesList.AddRange(
                    ObjectsParser.PackLocationsObjects(animationsDatas)
                );
                blocksBytesList.AddRange(
                    BitConverter.GetBytes((uint)animationsBytesList.Count)
                );
                blocksBytesList.AddRange(animationsBytesList);
            }

            if (staticObjectsDatas.Count > 0)
            {
                List<byte> staticObjectsBytesList;

                staticObjectsBytesList = new List<byte>
                {
                    (byte)BlockTypes.Objects
                };
                staticObjectsBytesList.AddRange(
                    ObjectsParser.PackLocationsObjects(staticObjectsDatas)
                );
                blocksBytesList.AddRange(
                    BitConverter.GetBytes((uint)staticObjectsBytesList.Count)
                );
                blocksBytesList.AddRange(staticObjectsBytesList);
            }

            // The Surface length is the cell count plus 1 for the type byte, which matches the
            // 1-byte-per-cell check in Load.
            blocksBytesList.AddRange(
                BitConverter.GetBytes((uint)(LocationsConstants.CellsPerLocationCount + 1))
            );
            blocksBytesList.Add((byte)BlockTypes.Surface);
            for (var i = 0; i < LocationsConstants.CellsPerLocationCount; i++)
            {
                var cellInLocation = LocationsUtils.CellNumberToCellInLocation(i);
                // This packs the byte Load unpacks: viscosity plus 128 for a safe cell. For
                // example, viscosity 2 on a safe cell writes 130.
                blocksBytesList.Add(
                    (byte)
                    (locationData.CellInLocationToViscosity[cellInLocation]
                        + (
                            locationData.CellInLocationToSafety[cellInLocation]
                                ? 128
                                : 0
                        ))
                );
            }

            blocksBytesList.AddRange(
                BitConverter.GetBytes((uint)(LocationsConstants.CellsPerLocationCount + 1))
            );
            blocksBytesList.Add((byte)BlockTypes.Level);
            for (var i = 0; i < LocationsConstants.CellsPerLocationCount; i++)
            {
                var cellInLocation = LocationsUtils.CellNumberToCellInLocation(i);
                blocksBytesList.Add(locationData.CellInLocationToLevel[cellInLocation]);
            }

            // The Behaviour codes written here are the same ones Load reads: 0 for both races, 2
            // for Human only, 3 for Dwarf only.
            blocksBytesList.AddRange(
                BitConverter.GetBytes((uint)(LocationsConstants.CellsPerLocationCount + 1))
            );
            blocksBytesList.Add((byte)BlockTypes.Behaviour);
            for (var i = 0; i < LocationsConstants.CellsPerLocationCount; i++)
            {
                var cellInLocation = LocationsUtils.CellNumberToCellInLocation(i);
                var allowedRaces = locationData.CellInLocationToAllowedRaces[cellInLocation];
                // A cell with neither race on record (no Behaviour block was read) writes 0 too,
                // open to both races as the game takes a cell with no race entry, so the block
                // keeps the length written above it.
                if (allowedRaces.Contains(Races.Human)
                    && allowedRaces.Contains(Races.Dwarf))
                {
                    blocksBytesList.Add(0);
                }
                else if (allowedRaces.Contains(Races.Human))
                {
                    blocksBytesList.Add(2);
                }
                else if (allowedRaces.Contains(Races.Dwarf))
                {
                    blocksBytesList.Add(3);
                }
                else
                {
                    blocksBytesList.Add(0);
                }
            }

            // Eight ids of 4 bytes each plus the type byte gives a length of 33.
            blocksBytesList.AddRange(
                BitConverter.GetBytes((uint)(neighboursOrder.Length * 4 + 1))
            );
            blocksBytesList.Add((byte)BlockTypes.Neighbours);
            foreach (var offset in neighboursOrder)
            {
                blocksBytesList.AddRange(
                    BitConverter.GetBytes(neighboursLocationsIdsMap[offset])
                );
            }

            // Kept blocks still begin with their own type byte, so the prefix is just their stored
            // length.
            foreach (var remainedBlocksBytes in remainedBlocks)
            {
                blocksBytesList.AddRange(
                    BitConverter.GetBytes(remainedBlocksBytes.Length)
                );
                blocksBytesList.AddRange(remainedBlocksBytes);
            }

            // The total-length prefix is what Load compares with the bytes left after reading it.
            var finalBytesList = new List<byte>();
            finalBytesList.AddRange(BitConverter.GetBytes(blocksBytesList.Count));
            finalBytesList.AddRange(blocksBytesList);
            var bytesArray = finalBytesList.ToArray();
            
            this.Trace("Write:", bytesArray.Length);

            var memoryStream = new MemoryStream();
            // Deflates at level 8 with the SharpZipLib stream types whose inflater Load uses.
            // Finish writes out the rest of the compressed data before the buffer is read.
            var deflater = new Deflater(8);
            var deflaterOutputStream = new DeflaterOutputStream(memoryStream, deflater);
            deflaterOutputStream.Write(bytesArray);
            deflaterOutputStream.Finish();

            var uriString = $"{mainHostUrl}locsave.php?t={locationId}";
            var request = new UnityWebRequest(new Uri(uriString), "POST")
            {
                uploadHandler = new UploadHandlerRaw(memoryStream.ToArray()),
                downloadHandler = new DownloadHandlerBuffer()
            };
            request.SetRequestHeader("Content-Type", "application/binary");
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                var xDocument = XDocument.Parse(request.downloadHandler.text);
                // The server's reply is read as XML. An error attribute of "0" means saved; a
                // missing root or attribute gives the unknown-error message; any other value is
                // shown to the user.
                var error = xDocument.Root?.Attribute("error")?.Value;
                switch (error)
                {
                    case "0":
                        messages.ShowMessage("Сохранено.");
                        break;
                    case null:
                        messages.ShowUnknownErrorMessage();
                        break;
                    default:
                        messages.ShowMessage($"Ошибка: {error}");
                        break;
                }
            }
            else
            {
                messages.ShowMessage(
                    $"Не удалось сохранить.\n\rРезультат: {request.result}\n\r"
                        + $"Ошибка: {request.error}"
                );
            }
            blocker.LoadEnd();
        }

        /// <summary>
        /// Adds a new object of the given type at relative position (0, 0) on the Actors layer with
        /// no access cells. It is created and selected only if its type is shown on the current
        /// display layer.
        /// </summary>
        internal void AddObject(int typeId)
        {
            var locationsObjectData = new LocationsObjectData
            {
                Id = GetNewObjectId(),
                TypeId = typeId,
                Layer = LocationsProtocol.RenderingLayers.Actors,
                AccessCells = new List<Vector2Int>(),
                WorldRelativePosition = Vector2Int.zero
            };
            locationData.LocationsObjects.Add(locationsObjectData);
            var typeData = GetLocationsObjectTypeData(locationsObjectData);
            if (ShouldObjectBeVisibleOnCurrentDisplayLayer(typeData))
            {
                // Index 0 puts the new entry at the top of the list; the next layer change sorts
                // it back by TypeId.
                CreateLocationsObject(
                    locationsObjectData,
                    GetLocationsObjectTypeData(locationsObjectData),
                    0
                );
                SelectObject(locationsObjectData.Id);
            }
            else
            {
                messages.ShowMessage(
                    $"Внимание, объект добавлен, но сейчас виден не будет, так как у него дисплей-слой не соответствует выбранному."
                );
            }
        }

        /// <summary>
        /// Returns the smallest id from 1 up that no object uses and that is not the TypeId of any
        /// loaded type. For example, with objects 1 and 2 and a type 3, it returns 4.
        /// </summary>
        private int GetNewObjectId()
        {
            for (var id = 1; ; id++)
            {
                var dataDoesntExist = locationData.LocationsObjects.Exists(
                    data => data.Id == id
                );
                if (dataDoesntExist)
                {
                    continue;
                }

                // Ids equal to a type's TypeId are skipped too, because GetLocationsObjectTypeData
                // can match an object by its Id.
                var typeDoesntExist = locationsObjectsDataExtensions.Exists(
                    data => data.TypeId == id
                );
                if (!typeDoesntExist)
                {
                    return id;
                }
            }
        }

        /// <summary>
        /// Deselects first, then removes the object's data, returns its running object to the
        /// factory, and destroys its list entry.
        /// </summary>
        public void DeleteObject(int id)
        {
            DeselectSelectedObject();

            var objectData = locationData.LocationsObjects.Find(
                objectData => objectData.Id == id
            );
            locationData.LocationsObjects.Remove(objectData);
            var locationsObject = runningLocationsObjects.Find(
                o => o.Id == id
            );
            runningLocationsObjects.Remove(locationsObject);
            objectsFactory.ReturnToFactory(locationsObject);

            var objectEntry = runningLocationsObjectsEntries.Find(
                entry => entry.Id == id
            );
            runningLocationsObjectsEntries.Remove(objectEntry);
            Destroy(objectEntry.gameObject);
        }

        /// <summary>
        /// Flips the bounds flag for every running object and tells the AABB handlers the new
        /// value.
        /// </summary>
        internal void ToggleObjectsBounds()
        {
            drawAABB = !drawAABB;

            runningLocationsObjects.ForEach(lo => lo.DrawAABB = drawAABB);
            connector
                .GetHandlers<IAabbToggleHandler>()
                .ForEach(handler => handler.HandleAabbToggle(drawAABB));
        }

        /// <summary>
        /// Opens the neighbours UI with the current map. The UI's callback replaces the whole map
        /// and redraws the neighbour backgrounds; the new ids reach the file only on the next Save.
        /// </summary>
        public void ShowNeighboursUI()
        {
            var ui = mainConvergence
                .Ask<IUiManager>()
                .OpenArbitraryUi(neighboursUIPrefab);
            ui.Run(
                (neighbours) =>
                {
                    neighboursLocationsIdsMap = neighbours;
                    ShowNeighbours();
                },
                neighboursLocationsIdsMap
            );
        }

        /// <summary>
        /// Tries to make the selected object's Id equal to its TypeId. If another object already
        /// has that Id, the old Id is restored and ActionId is reset to 0. Either way the object is
        /// selected again by its final Id.
        /// </summary>
        public void KostylSetLocationIdToTypeId()
        {
            var locationsObjectData = selectedObject.LocationsObjectData;
            DeselectSelectedObject();
            var idWas = locationsObjectData.Id;
            // The temporary -1 keeps the check below from matching this object itself when its Id
            // already equals its TypeId.
            locationsObjectData.Id = -1;
            if (
                locationData.LocationsObjects.Exists(
                    data => data.Id == locationsObjectData.TypeId
                )
            )
            {
                messages.ShowMessage(
                    $"Уже есть объект с таким id прототипа ({locationsObjectData.TypeId}) и действием. "
                        + "Второй объект с действием по тому же прототипу "
                        + "создавать нельзя.\n\r"
                        + "\n\r"
                        + "\"Один прототип одно действие\"\n\r"
                        + "--Ирина"
                );
                locationsObjectData.Id = idWas;
                locationsObjectData.ActionId = 0;
            }
            else
            {
                // The list entry is found by the old Id and relabelled, so later lookups by the
                // new Id find it.
                locationsObjectData.Id = locationsObjectData.TypeId;
                var objectEntry = runningLocationsObjectsEntries.Find(entry => entry.Id == idWas);
                objectEntry.ChangeId(locationsObjectData.Id);
            }
            SelectObject(locationsObjectData.Id);
        }

        /// <summary>
        /// Gives the selected object a fresh ordinary Id from GetNewObjectId and relabels its entry
        /// to match.
        /// </summary>
        public void KostylSetLocationIdToRegularId()
        {
            var locationsObjectData = selectedObject.LocationsObjectData;
            DeselectSelectedObject();
            var idWas = locationsObjectData.Id;
            // With -1 set first, the object's own old Id doesn't count as taken, so the old Id can
            // come back if it is still the smallest free one.
            locationsObjectData.Id = -1;
            locationsObjectData.Id = GetNewObjectId();
            var objectEntry = runningLocationsObjectsEntries.Find(entry => entry.Id == idWas);
            objectEntry.ChangeId(locationsObjectData.Id);
            SelectObject(locationsObjectData.Id);
        }

        /// <summary>
        /// Switches the display layer and rebuilds every running object and entry for it. A
        /// selected object stays selected only if its type is on the new layer.
        /// </summary>
        internal void ChangeDisplayLayer(string layerName)
        {
            currentDisplayLayerName = layerName;
            if (selectedObject != null)
            {
                var typeData = GetLocationsObjectTypeData(selectedObject.LocationsObjectData);
                if (!ShouldObjectBeVisibleOnCurrentDisplayLayer(typeData))
                {
                    DeselectSelectedObject();
                }
            }

            // The id is read after the possible deselection above, so a hidden object gives null
            // here and SelectObject is not called for an object that will not be created.
            var selectedId = selectedObject?.Id;
            runningLocationsObjects.ForEach(o => objectsFactory.ReturnToFactory(o));
            runningLocationsObjects.Clear();
            runningLocationsObjectsEntries.ForEach(entry => Destroy(entry.gameObject));
            runningLocationsObjectsEntries.Clear();
            CreateLocationsObjects();
            if (selectedId != null)
            {
                SelectObject(selectedId.Value);
            }
        }

        /// <summary>
        /// True when no layer is chosen, or when the type's EditorDisplayLayer equals the chosen
        /// name.
        /// </summary>
        private bool ShouldObjectBeVisibleOnCurrentDisplayLayer(
            LocationsEditorDataExtensionRoot.LocationsObjectType typeData
        )
        {
            return currentDisplayLayerName == null
                || typeData.EditorDisplayLayer == currentDisplayLayerName;
        }

        /// <summary>
        /// Lets the selected running object reapply its sorting layer after its data's layer has
        /// changed.
        /// </summary>
        internal void UpdateSelectedObjectLayer()
        {
            selectedObject.UpdateSortingLayer();
        }
    }
}

/*
 * Loads the world map's settings and XML data over HTTP, then builds pooled location views for one
 * level and scrolls the view to the player. Start runs three waiting stages in order: the
 * parameter list from map.php, then the six primary lists, then the extension documents for the
 * current level. Each stage is a coroutine that polls flags or counters set by the loader
 * callbacks. MakeLocations places the instances on a grid relative to the level's bounds and picks
 * tight or scroll layout, and MakeIcons and the move methods follow. A portal trigger repeats only
 * the extension stage and the rebuild for a new level, while the preloading flag makes sure the
 * global preloader is closed only once per load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Events;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Pool.Abstractions;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.Utils;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.WorldMap
{
    /// <summary>
    /// Map screen component: it serves the map data paths, rebuilds the map when a portal trigger
    /// is handled, and pauses scroll dragging while a cheat icon is dragged.
    /// </summary>
    internal class WorldMap : ConvergedMonoBehaviour,
        IWorldMapPathsProvider,
        IWorldmapPortalTriggerHandler,
        IWorldMapIconCheatDragBeginResponder, 
        IWorldMapIconCheatDragEndResponder
    {
        /// <summary>
        /// Distance in UI units of one map grid step; a location's grid offset from the level's
        /// minimum corner is multiplied by this.
        /// </summary>
        [SerializeField] private Vector2Int mapGridSize;
        [SerializeField] private WorldMapLocation locationPrefab;
        [SerializeField] private RectTransform locationsContainer;
        [SerializeField] private RectTransform iconsContainer;
        [SerializeField] private RectTransform hintsContainer;
        /// <summary>
        /// Only one of the two roots is active at a time, chosen by isTightMode in MakeLocations.
        /// </summary>
        [SerializeField] private GameObject scrollModeRoot;
        [SerializeField] private GameObject tightModeRoot;
        [SerializeField] private RectTransform scrollContent;
        [SerializeField] private RectTransform tightContent;
        [SerializeField] private RectTransform scrollModeHintsParent;
        [SerializeField] private RectTransform tightModeHintsParent;
        [SerializeField] private MyScrollRect scrollRect;
        [SerializeField] private RectTransform viewPort;

        /// <summary>
        /// Only meaningful after LoadInitialData has filled both parts.
        /// </summary>
        public string LocationIconHintImagesUrl => staticsHostUrl + locationIconHintImagesPath;
        
        private IXmlLoader xmlLoader;
        private ITexturesFactory texturesFactory;
        
        private string mainHostUrl;
        private string staticsHostUrl;
        private IRawLocalizationDataProvider localization;
        private IGlobalPreloader preloader;

        /// <summary>
        /// Taken from the player's location record at start, and replaced by the level attribute of
        /// a portal when the player uses one.
        /// </summary>
        private string currentLevelId;
        private List<WorldMapLocation> locations;
        
        private string locationImagesPath;
        private string locationIconHintImagesPath;
        
        private string locationsDataPath;
        private string levelsDataPath;
        private string extensionDataPathPattern;

        /// <summary>
        /// Player position from the map.php parameters: location id plus the cell number inside
        /// that location.
        /// </summary>
        private string playerLocationId;
        private int playerCellNumber;
        
        private string buildingsDataPath;
        private string botsDataPath;
        private string npcsDataPath;
        private string portalsDataPath;

        /// <summary>
        /// Primary lists are loaded once in Start and kept for later portal hops; the extension
        /// documents and the relevant subset are rebuilt for each level.
        /// </summary>
        private List<XElement> locationPrimaryDatas;
        private List<XElement> levelDatas;
        /// <summary>
        /// Keyed by a location's data attribute, so several locations can share one fetched
        /// document.
        /// </summary>
        private Dictionary<string, XDocument> locationExtensionDatas;
        private List<XElement> relevantLocationPrimaryDatas;

        /// <summary>
        /// True while this component holds the global preloader open; checked before each LoadEnd
        /// so the preloader is closed only once.
        /// </summary>
        private bool preloading;
        
        private XElement currentLevelData;
        /// <summary>
        /// Inclusive grid bounds of the current level, used both to filter locations and as the
        /// origin for their placement.
        /// </summary>
        private AABB aabb;
        
        /// <summary>
        /// Size of the laid-out locations; used for the tight-mode test and for the normalized
        /// scroll targets.
        /// </summary>
        private Vector3 locationContainerSize;
        private Vector2 scrollRectSize;
        private Rect viewPortRect;
        private WorldMapLocationObjectsData locationObjectsData;
        private IPool pool;

        private bool debug;
        private bool isTightMode;
        /// <summary>
        /// Set on application quit so that OnDestroy leaves the pool alone during shutdown.
        /// </summary>
        private bool quitting;
        
        /// <summary>
        /// Minimum and maximum grid corners parsed from a level's range text; both ends count as
        /// inside.
        /// </summary>
        private readonly struct AABB
        {
            internal Vector2Int Min { get; }
            internal Vector2Int Max { get; }

            public AABB(Vector2Int min, Vector2Int max)
            {
                Min = min;
                Max = max;
            }
        }

        /// <summary>
        /// The stages must run in this order: the primary lists need the paths from the first
        /// fetch, and the extension stage needs currentLevelId, which needs both the locations list
        /// and playerLocationId.
        /// </summary>
        private IEnumerator Start()
        {
            // Every scroll change notifies all move responders, and this starts before any data is
            // loaded.
            scrollRect.onValueChanged.AddListener(x => { Convergence.AskAll<IWorldMapMoveResponder>().ForEach(responder => responder.RespondToWorldMapMove()); });
            
            // The scroll rect and viewport sizes are read once here and reused for every later
            // scroll and visibility calculation.
            var scrollRectRect = scrollRect.GetComponent<RectTransform>().rect;
            viewPortRect = viewPort.rect;
            scrollRectSize = new Vector2(scrollRectRect.width, scrollRectRect.height);

            mainHostUrl = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
            staticsHostUrl = Convergence.Ask<IStaticsHostUrlProvider>().GetStaticsHostUrl();
            xmlLoader = Convergence.Ask<IXmlLoader>();
            localization = Convergence.Ask<IRawLocalizationDataProvider>();
            texturesFactory = Convergence.Ask<ITexturesFactory>();
            preloader = Convergence.Ask<IGlobalPreloader>();
            pool = Convergence.Ask<IPool>();
            
            // The prefab is registered before any TakeFromPool call in MakeLocations.
            pool.RegisterPrefab(locationPrefab);
            locations = new List<WorldMapLocation>();

            // The preloader stays open across all three loading stages; HandleConnectionError may
            // close it early.
            preloader.LoadBegin();
            preloading = true;
            locationExtensionDatas = new Dictionary<string, XDocument>();

            yield return StartCoroutine(LoadInitialData());
            yield return StartCoroutine(LoadPrimaryData());

            // The player's location record gives the level to show; if it is missing the level id
            // stays null.
            currentLevelId = locationPrimaryDatas
                .Find(element => element.Attribute("id")?.Value == playerLocationId)
                ?.Attribute("level")?.Value;

            yield return StartCoroutine(LoadExtensionData());
            
            // The preloader is closed here only if a connection error has not closed it already.
            if (preloading)
            {
                preloader.LoadEnd();
                preloading = false;
            }
            
            MakeLocations();
            MakeIcons();
            
            MoveToPlayer();
            // The visibility listener is added after the first build, so scroll events fired
            // before that do not touch an empty locations list.
            scrollRect.onValueChanged.AddListener(x => UpdateLocationsVisibility());
        }

        /// <summary>
        /// Switches the map to the level named in the portal data and centers the view on the
        /// location at the portal's posX and posY; data without a level attribute is ignored.
        /// </summary>
        public void HandlePortalTriggerHandler(XElement portalData)
        {
            var newLevelId = portalData?.Attribute("level")?.Value;
            if (newLevelId != null)
            {
                StartCoroutine(Hop());
            }
            
            // Only extension data is fetched again; the level and location lists from Start are
            // reused to filter the new level.
            IEnumerator Hop()
            {
                preloader.LoadBegin();
                preloading = true;

                currentLevelId = newLevelId;
            
                yield return StartCoroutine(LoadExtensionData());

                if (preloading)
                {
                    preloader.LoadEnd();
                    preloading = false;
                }
            
                MakeLocations();
                MakeIcons();
            
                // The target is found by string comparison of the portal's coordinates with each
                // location's PositionX and PositionY.
                MoveToLocationByPosition(portalData.Attribute("posX")?.Value, 
                    portalData.Attribute("posY")?.Value);
            }
        }

        /// <summary>
        /// Scrolls so the matching location sits in the middle of the viewport; if none matches,
        /// only visibility is refreshed.
        /// </summary>
        private void MoveToLocationByPosition(string posX, string posY)
        {
            var location = locations.Find(mapLocation => mapLocation.PositionX == posX && mapLocation.PositionY == posY);

            if (location != null)
            {
                var locationPosition = location.transform.localPosition;
                // Locations are laid out with y at or below zero, so adding the container height
                // gives the distance from the bottom, which ScrollRect's vertical normalized
                // position measures from.
                var reversedY = locationContainerSize.y - -locationPosition.y;
                
                // With a 2000x1500 container, an 800x600 scroll rect and a location at (1000,
                // -300): x is (1000-400)/1200 = 0.5, reversedY is 1200, y is (1200-300)/900 = 1.0,
                // the top edge.
                var normalized = new Vector2(
                    (locationPosition.x - scrollRectSize.x / 2f) / (locationContainerSize.x - scrollRectSize.x),
                    (reversedY - scrollRectSize.y / 2f) / (locationContainerSize.y - scrollRectSize.y));

                // The position is applied one frame later, after this frame's layout of the newly
                // placed locations.
                StartCoroutine(ActAfterFrames());
            
                IEnumerator ActAfterFrames()
                {
                    yield return null;

                    scrollRect.horizontalNormalizedPosition = normalized.x;
                    scrollRect.verticalNormalizedPosition = normalized.y;
                    
                    UpdateLocationsVisibility();
                }
            }
            else
            {
                UpdateLocationsVisibility();
            }
        }

        /// <summary>
        /// Like MoveToLocationByPosition, but targets the player's cell within the player's
        /// location, so the cell's local offset is added to the location's position first.
        /// </summary>
        private void MoveToPlayer()
        {
            var location = GetLocation(playerLocationId);

            if (location != null)
            {
                var locationPosition = location.transform.localPosition;
                var cellPosition = location.GetLocalPositionOfCell(playerCellNumber);
                var targetPosition = new Vector2(locationPosition.x + cellPosition.x, locationPosition.y + cellPosition.y);
                var reversedY = locationContainerSize.y - -targetPosition.y;
                
                var normalized = new Vector2(
                    (targetPosition.x - scrollRectSize.x / 2f) / (locationContainerSize.x - scrollRectSize.x),
                    (reversedY - scrollRectSize.y / 2f) / (locationContainerSize.y - scrollRectSize.y));

                StartCoroutine(ActAfterFrames());
            
                IEnumerator ActAfterFrames()
                {
                    yield return null;

                    scrollRect.horizontalNormalizedPosition = normalized.x;
                    scrollRect.verticalNormalizedPosition = normalized.y;
                    
                    UpdateLocationsVisibility();
                }
            }
            else
            {
                UpdateLocationsVisibility();
            }
        }
        
        /// <summary>
        /// Fetches map.php, whose root holds param elements as name and value pairs, and saves the
        /// player position, data paths and image folders.
        /// </summary>
        private IEnumerator LoadInitialData()
        {
            var isDone = false;

            xmlLoader.FetchAsync($"{mainHostUrl}map.php?xml", xDocument =>
            {
                // Set first, so the waiting loop ends even when the checks below throw.
                isDone = true;

                var xParams = xDocument?.Root?.Elements("param").ToList();
                if (xParams == null || !xParams.Any())
                {
                    throw new Exception("No map parameters, sorry.");
                }

                var cell = xParams.Find(element => element.Attribute("name")?.Value == "cell")?.Attribute("value")?.Value;
                // A missing or non-numeric cell value throws, so the player's cell is always a
                // parsed integer when this callback completes.
                var cellParsed = int.TryParse(cell, out playerCellNumber);
                if (!cellParsed)
                {
                    throw new Exception("Cannot parse cell number, sorry. Input: " + cell);
                }

                locationsDataPath = xParams.Find(element => element.Attribute("name")?.Value == "locationsXml")?.Attribute("value")?.Value;
                levelsDataPath = xParams.Find(element => element.Attribute("name")?.Value == "levelsXml")?.Attribute("value")?.Value;
                // The pattern arrives URL-encoded and is decoded here once; LoadExtensionData
                // later replaces its %ID% placeholder.
                extensionDataPathPattern = HttpUtility.UrlDecode(xParams.Find(element => element.Attribute("name")?.Value == "locationsDataPattern")?.Attribute("value")?.Value);
                
                buildingsDataPath = xParams.Find(element => element.Attribute("name")?.Value == "buildingsXml")?.Attribute("value")?.Value;
                botsDataPath = xParams.Find(element => element.Attribute("name")?.Value == "botsXml")?.Attribute("value")?.Value;
                npcsDataPath = xParams.Find(element => element.Attribute("name")?.Value == "npcsXml")?.Attribute("value")?.Value;
                portalsDataPath = xParams.Find(element => element.Attribute("name")?.Value == "portalsXml")?.Attribute("value")?.Value;
                
                playerLocationId = xParams.Find(element => element.Attribute("name")?.Value == "locationId")?.Attribute("value")?.Value;
                
                // The images folder parameter name depends on the runtime platform: WebGL, Android
                // and iOS have their own, while the remaining platforms read the desktop folder.
                var pathParameterName = PlatformSpecifics.SwitchRuntimePlatform(
                    "imagesFolderWebGL", 
                    "imagesFolderDesktop", 
                    "imagesFolderDesktop", 
                    "imagesFolderDesktop", 
                    "imagesFolderAndroid", 
                    "imagesFolderIos", 
                    "imagesFolderDesktop");

                locationImagesPath = xParams.Find(element => element.Attribute("name")?.Value == pathParameterName)?.Attribute("value")?.Value;
                // Icon hint images use the general imagesFolder parameter instead of the
                // platform-specific one.
                locationIconHintImagesPath = xParams.Find(element => element.Attribute("name")?.Value == "imagesFolder")?.Attribute("value")?.Value;
            }, HandleConnectionError, false);

            while (!isDone)
            {
                yield return null;
            }
        }
        
        /// <summary>
        /// Starts all six list fetches at once, waits until every callback has reported, then
        /// bundles the object lists for the locations.
        /// </summary>
        private IEnumerator LoadPrimaryData()
        {
            var isLevelsDataLoaded = false;
            var isLocationsDataLoaded = false;
            var isBuildingsDataLoaded = false;
            var isBotsDataLoaded = false;
            var isNpcsDataLoaded = false;
            var isPortalsDataLoaded = false;
            
            List<XElement> buildingDatas = null;
            List<XElement> botDatas = null;
            List<XElement> npcDatas = null;
            List<XElement> portalDatas = null;

            LoadPrimaryData(levelsDataPath, "levels", "level", list => levelDatas = list, () => isLevelsDataLoaded = true);
            LoadPrimaryData(locationsDataPath, "locations", "loc", list => locationPrimaryDatas = list, () => isLocationsDataLoaded = true);
            
            LoadPrimaryData(buildingsDataPath, "buildings", "bld", list => buildingDatas = list, () => isBuildingsDataLoaded = true);
            LoadPrimaryData(botsDataPath, "bots", "bot", list => botDatas = list, () => isBotsDataLoaded = true);
            LoadPrimaryData(npcsDataPath, "npcs", "npc", list => npcDatas = list, () => isNpcsDataLoaded = true);
            LoadPrimaryData(portalsDataPath, "portals", "portal", list => portalDatas = list, () => isPortalsDataLoaded = true);

            // Same as waiting for all six flags; the levels flag is only written on its own.
            while (!(isLocationsDataLoaded
                     && isBuildingsDataLoaded
                     && isBotsDataLoaded
                     && isNpcsDataLoaded
                     && isPortalsDataLoaded) || !isLevelsDataLoaded)
            {
                yield return null;
            }

            // Buildings, bots, NPCs and portals are not kept as fields; they travel to each
            // location through this bundle in Setup.
            locationObjectsData = new WorldMapLocationObjectsData
            {
                BotDatas = botDatas,
                BuildingDatas = buildingDatas,
                NpcDatas = npcDatas,
                PortalDatas = portalDatas,
            };
            
            // Each fetched document must have the named list root, or the callback throws; its
            // direct children with the element name become the result list.
            void LoadPrimaryData(string path, string listNodeName, string elementName, Action<List<XElement>> handleResults, Action handleDone)
            {
                xmlLoader.FetchAsync(mainHostUrl + path, xDocument =>
                {
                    var xList = xDocument?.Element(listNodeName) ?? throw new Exception("No '" + listNodeName + "' element, sorry.");
                    var elements = xList.Elements(elementName).ToList();
                    
                    // Results are stored before the done flag is set, so the waiting loop never
                    // sees a flag without its list.
                    handleResults(elements);
                    handleDone();
                }, HandleConnectionError, true);
            }
        }

        /// <summary>
        /// Works out the current level's bounds and its locations, then fetches each distinct
        /// extension document once and waits for all of them.
        /// </summary>
        private IEnumerator LoadExtensionData()
        {
            locationExtensionDatas.Clear();

            currentLevelData = levelDatas.Find(element => element.Attribute("id")?.Value == currentLevelId);
            var range = currentLevelData?.Element("range")?.Value;
            // A range such as "-2,-3-4,5" gives a minimum of (-2,-3) and a maximum of (4,5); a
            // level with no range falls back to the single cell 0,0.
            var regex = new Regex(@"(-*\d+),(-*\d+)-(-*\d+),(-*\d+)");
            var match = regex.Match(range ?? "0,0-0,0");
            var groups = match.Groups;
            aabb = new AABB(
                new Vector2Int(int.Parse(groups[1].Value), int.Parse(groups[2].Value)),
                new Vector2Int(int.Parse(groups[3].Value), int.Parse(groups[4].Value)));
            
            relevantLocationPrimaryDatas = locationPrimaryDatas
                .FindAll(element => element.Attribute("level")?.Value == currentLevelId)
                .ToList();
            
            // Locations outside the bounds are dropped; a missing posX or posY counts as 0.
            relevantLocationPrimaryDatas = relevantLocationPrimaryDatas.FindAll(element =>
            {
                var isXInRange = int.Parse(element.Attribute("posX")?.Value ?? "0");
                var isYInRange = int.Parse(element.Attribute("posY")?.Value ?? "0");

                return isXInRange >= aabb.Min.x && isXInRange <= aabb.Max.x && isYInRange >= aabb.Min.y &&
                       isYInRange <= aabb.Max.y;
            });

            var loadedDatasCount = 0;
            // Distinct names mean locations that share a data pack cause only one fetch, and the
            // dictionary Add below never meets a duplicate key from this list.
            var dataNames = relevantLocationPrimaryDatas.Select(element => element.Attribute("data")?.Value).Where(name => name != null).Distinct().ToList();
            foreach (var dataName in dataNames)
            {
                var dataNameEscaped = extensionDataPathPattern.Replace("%ID%", dataName);
                
                xmlLoader.FetchAsync(mainHostUrl + dataNameEscaped, xDocument =>
                {
                    locationExtensionDatas.Add(dataName, xDocument);
                    loadedDatasCount += 1;
                }, HandleConnectionError, true);
            }
            
            // The counter rises only in success callbacks, so the loop ends when every listed
            // document has arrived.
            while (loadedDatasCount < dataNames.Count)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Releases the preloader if this component still holds it, then shows the localized
        /// connection error message.
        /// </summary>
        private void HandleConnectionError(string error)
        {
            if (preloading)
            {
                preloader.LoadEnd();
                preloading = false;
            }
                
            Convergence.Ask<IMessageDisplay>().ShowMessage(localization.GetLocalizedString("common.ConnectionError"));
        }
        
        /// <summary>
        /// Returns the previous instances to the pool, places one instance per relevant location
        /// and sizes the container, then moves the containers into the tight or scroll layout.
        /// </summary>
        private void MakeLocations()
        {
            ClearLocations();

            if (relevantLocationPrimaryDatas == null)
            {
                throw new Exception("No relevant locations found.");
            }

            // Sorting compares the attribute text, not numbers, so "10" comes before "9".
            relevantLocationPrimaryDatas = relevantLocationPrimaryDatas
                .OrderBy(element => element.Attribute("posX")?.Value)
                .ThenBy(element => element.Attribute("posY")?.Value)
                .ToList();
            
            foreach (var locationPrimaryData in relevantLocationPrimaryDatas)
            {
                // The instance is taken before the checks below; a location that fails them is
                // skipped and not added to the list.
                var locationInstance = pool.TakeFromPool(locationPrefab, locationsContainer);
                
                var parsePosX = int.TryParse(locationPrimaryData.Attribute("posX")?.Value, out var posX);
                var parsePosY = int.TryParse(locationPrimaryData.Attribute("posY")?.Value, out var posY);
                
                if (!parsePosX || !parsePosY)
                {
                    throw new Exception("Cannot parse location position, sorry.");
                }

                // Grid x grows to the right and grid y grows downward; with minimum (-2,-3), a 256
                // grid and location (1,0), the result is x = 3*256 = 768 and y = (0+(-3))*256 =
                // -768.
                locationInstance.transform.localPosition = new Vector3(
                (posX - aabb.Min.x) * mapGridSize.x,
                (-posY - -aabb.Min.y) * mapGridSize.y,
                1);

                var locationId = locationPrimaryData.Attribute("id")?.Value;
                var extensionId = locationPrimaryData.Attribute("data")?.Value;

                if (extensionId == null)
                {
                    Debug.LogError("Extension data id for location with id '" + locationId + "' is null, sorry.");
                    continue;
                }
                
                var hasExtensionData = locationExtensionDatas.TryGetValue(extensionId, out var document);
                if (!hasExtensionData)
                {
                    Debug.LogError("Extension data pack with id '" + extensionId + "' not found for location with id '" + locationId + "', sorry.");
                    continue;
                }

                // The extension pack's root holds loc elements; the one whose id matches this
                // location supplies its detailed data.
                var locationData = document.Root?.Elements("loc").ToList().Find(element => element.Attribute("id")?.Value == locationId);
                if (locationData == null)
                {
                    Debug.LogError("Location extension data not found for location with id '" + locationId + "', sorry.");
                    continue;
                }

                locationInstance.Setup(Convergence, locationPrimaryData, locationData, locationObjectsData, staticsHostUrl + locationImagesPath, texturesFactory, iconsContainer);
                locations.Add(locationInstance);
            }

            // The container size comes from the bounds of the placed children after ClearLocations
            // has reset it to zero.
            locationContainerSize = RectTransformUtility.CalculateRelativeRectTransformBounds(locationsContainer).size;
            // Tight mode is used only when the map is narrower and shorter than the viewport; then
            // the map is shown without scrolling.
            isTightMode = locationContainerSize.x < viewPortRect.width && locationContainerSize.y < viewPortRect.height;
            
            locationsContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, locationContainerSize.x);
            locationsContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, locationContainerSize.y);

            scrollModeRoot.SetActive(!isTightMode);
            tightModeRoot.SetActive(isTightMode);

            var container = isTightMode ? tightContent : scrollContent;
            
            // Local layout is kept, so the placed positions stay valid under either parent.
            locationsContainer.SetParent(container, false);
            iconsContainer.SetParent(container, false);
            hintsContainer.SetParent(isTightMode ? tightModeHintsParent : scrollModeHintsParent, false);

            // Only the scroll content needs the map size, so the ScrollRect can scroll over the
            // whole map.
            if (!isTightMode)
            {
                scrollContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, locationContainerSize.x);
                scrollContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, locationContainerSize.y);
            }
        }

        /// <summary>
        /// Shows a location when any of its four corners, moved into viewport space by the
        /// location's and the scroll content's local positions, falls inside the viewport; in tight
        /// mode all locations are shown.
        /// </summary>
        private void UpdateLocationsVisibility()
        {
            foreach (var location in locations)
            {
                var locationBounds = location.Rect;
                var contentPosition = scrollContent.localPosition;
                var locationPosition = location.RectTransform.localPosition;
                
                var locationPointTopLeft = new Vector2(locationBounds.x, locationBounds.y) + new Vector2(locationPosition.x, locationPosition.y) + new Vector2(contentPosition.x, contentPosition.y);
                var locationPointTopRight = new Vector2(locationBounds.x + locationBounds.width, locationBounds.y) + new Vector2(locationPosition.x, locationPosition.y) + new Vector2(contentPosition.x, contentPosition.y);
                var locationPointBottomLeft = new Vector2(locationBounds.x, locationBounds.y + locationBounds.height) + new Vector2(locationPosition.x, locationPosition.y) + new Vector2(contentPosition.x, contentPosition.y);
                var locationPointBottomRight = new Vector2(locationBounds.x + locationBounds.width, locationBounds.y + locationBounds.height) + new Vector2(locationPosition.x, locationPosition.y) + new Vector2(contentPosition.x, contentPosition.y);

                var show = isTightMode ||
                           viewPortRect.Contains(locationPointTopRight, true) || 
                           viewPortRect.Contains(locationPointTopLeft, true) ||
                           viewPortRect.Contains(locationPointBottomLeft, true) || 
                           viewPortRect.Contains(locationPointBottomRight, true);

                if (show)
                {
                    location.Show();
                }
                else
                {
                    location.Hide();
                }
            }
        }

        /// <summary>
        /// Empties the list and resets the container to zero so the next size measurement starts
        /// fresh.
        /// </summary>
        private void ClearLocations()
        {
            locations.ForEach(location => pool.CollectUnityObjectToPool(location));
            locations.Clear();
            locationsContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
            locationsContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        }

        /// <summary>
        /// Must run after MakeLocations, since it works only on the locations currently in the
        /// list.
        /// </summary>
        private void MakeIcons()
        {
            foreach (var mapLocation in locations)
            {
                mapLocation.ShowIcons();
            }

            var playerLocation = GetLocation(playerLocationId);

            if (playerLocation != null)
            {
                // The player marker is shown only if the player's location belongs to the current
                // level.
                playerLocation.ShowPlayer(playerCellNumber);
            }
        }

        /// <summary>
        /// Returns the first location with the id, or null when the current level has none.
        /// </summary>
        private WorldMapLocation GetLocation(string locationId)
        {
            return locations.Find(location => location.Id == locationId);
        }

        private void OnApplicationQuit()
        {
            quitting = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The pool is touched only outside application quit and only if Start got as far as
            // looking it up.
            if (!quitting && pool != null)
            {
                locations.ForEach(location => pool.CollectUnityObjectToPool(location));
                pool.UnregisterPrefab(locationPrefab);
            }
        }

        /// <summary>
        /// While a cheat icon is being dragged the scroll rect ignores dragging, so the map does
        /// not move under the icon; the end handler turns this off again.
        /// </summary>
        public void RespondToWorldMapIconCheatDragBegin()
        {
            scrollRect.IgnoreDragging = true;
        }

        public void RespondToWorldMapIconCheatDragEnd()
        {
            scrollRect.IgnoreDragging = false;   
        }
    }
}

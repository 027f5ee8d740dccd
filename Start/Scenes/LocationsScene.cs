/*
 * Builds the map scene over two registries, the main one and Boot.LocationsRegistry, which most
 * map components receive side by side. It adds the sorting layers and layers mapping first, then
 * the camera and flipped hex grid with its tilemaps, then the socket, controller and services, and
 * last the views: title, quest arrow, actors, objects, backgrounds, battle indicators,
 * interactions, viewport and pinch zoom. Prefabs get their sequence players and text children
 * here, and components reach each other through fields set by name. HudScene.Build must run first,
 * since the title event publishes to its LocationName.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.CacheBreaking;
using Prividex.Code.Modules.Locations.Actors;
using Prividex.Code.Modules.Locations.ActorsMetadataProvider;
using Prividex.Code.Modules.Locations.Backgrounds;
using Prividex.Code.Modules.Locations.BattleIndications;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.DataExtensionProvider;
using Prividex.Code.Modules.Locations.Interactions;
using Prividex.Code.Modules.Locations.LocationsConvergenceShortcut;
using Prividex.Code.Modules.Locations.Main;
using Prividex.Code.Modules.Locations.NoopSender;
using Prividex.Code.Modules.Locations.Objects;
using Prividex.Code.Modules.Locations.OutgoingCommandsSending;
using Prividex.Code.Modules.Locations.Pathfinding;
using Prividex.Code.Modules.Locations.PinchZoom;
using Prividex.Code.Modules.Locations.Transport;
using Prividex.Code.Modules.Locations.Viewport;
using Prividex.Code.Modules.MyInput;
using Prividex.Code.Modules.PvrSequence;
using Prividex.Code.Modules.Socket;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Tilemaps;

namespace Start.Scenes
{
    /// <summary>
    /// The "Locations" scene: the map. Its registry (Boot.LocationsRegistry) and shortcut, the main module with its
    /// socket, the sender, noop, pathfinding, data extensions, actors' metadata, the cache breakers; under the hex grid
    /// (cells 60 wide, rows 33 apart, y downwards) the backgrounds, clouds, grid, no-location marks and footsteps
    /// tilemaps; the actors, objects, battle indicators, the interactions with their cursor, destination, hint and action
    /// indicator, the quest arrow, the location's title, and the camera the viewport and pinch zoom drive.
    /// </summary>
    internal static class LocationsScene
    {
        /// <summary>
        /// The same six names serve as sorting layers and, below, as the mapping's layer names.
        /// </summary>
        private static readonly string[] Layers = { "Bottom", "BelowActors", "Actors", "AboveActors", "Top", "Debug" };

        public static void Build()
        {
            var main = Boot.Registry;
            var locations = Boot.LocationsRegistry;
            // Only missing layers are added, so repeated builds do not duplicate them.
            foreach (var layer in Layers)
                if (!SortingLayer.ProjectLayerNames.Contains(layer)) SortingLayer.ProjectLayerNames.Add(layer);
            // This shortcut asset is built over the locations registry, not the main one.
            SceneBuilder.Asset<LocationsConvergence>(("convergence", locations));
            var layersMapping = SceneBuilder.Asset<LocationsLayersMapping>(("bottomLayerName", "Bottom"), ("belowActorsLayerName", "BelowActors"),
                ("actorsLayerName", "Actors"), ("aboveActorsLayerName", "AboveActors"), ("topLayerName", "Top"), ("debugLayerName", "Debug"));
            if (EventSystem.current == null) SceneBuilder.Add<EventSystem>("EventSystem");

            var root = new GameObject("Locations").transform;
            var camera = SceneBuilder.Add<Camera>("LocationsCamera", root);
            camera.gameObject.tag = "MainCamera";
            // The camera sits at z -10, in front of sprites on the z 0 plane.
            camera.transform.position = new Vector3(0, 0, -10);
            var grid = SceneBuilder.Add<Grid>("Grid", root);
            grid.cellLayout = GridLayout.CellLayout.Hexagon;
            grid.cellSize = new Vector3(60, 44, 1);
            grid.transform.localScale = new Vector3(1, -1, 1);
            Tilemap Tilemap(string name) => SceneBuilder.Add<Tilemap>(name, grid.transform);
            var backgrounds = Tilemap("Backgrounds");
            var clouds = Tilemap("Clouds");
            var cells = Tilemap("Cells");
            // Only the cells tilemap gets a TilemapRenderer here, because LocationsBackgrounds
            // takes that renderer as its gridTilemapRenderer.
            var cellsRenderer = cells.gameObject.AddComponent<TilemapRenderer>();
            var noLocationMarks = Tilemap("NoLocationMarks");
            var footsteps = Tilemap("Footsteps");
            // The components that serve both registries, the cache breakers and the objects
            // factory, take this list.
            var convergences = new List<AbstractConvergence> { main, locations };

            SceneBuilder.Add<CacheBreakersProvider>("CacheBreakers", root, ("convergences", convergences));
            var socket = new GameObject("LocationsSocket");
            // The socket object stays inactive while both components are added, so neither's Awake
            // runs before the other exists; activating it wakes them together.
            socket.SetActive(false);
            socket.transform.SetParent(root, false);
            socket.AddComponent<LocationsSocketDataFragmentsProcessor>();
            socket.AddComponent<SocketFacade>();
            socket.SetActive(true);
            // The controller gets the socket's object rather than its facade, along with both
            // registries.
            SceneBuilder.Add<LocationsController>("LocationsController", root, ("socketFacadeGameObject", socket), ("convergence", main), ("locationsConvergence", locations));
            SceneBuilder.Add<LocationsOutgoingCommandsSender>("Sender", root, ("locationsConvergence", locations));
            SceneBuilder.Add<LocationsNoopSender>("NoopSender", root, ("locationsConvergence", locations));
            SceneBuilder.Add<BreadthFirstController>("Pathfinding", root);
            SceneBuilder.Add<LocationsDataExtensionProvider>("DataExtensions", root, ("mainConvergence", main), ("locationsConvergence", locations));
            SceneBuilder.Add<LocationsActorsMetadataProvider>("ActorsMetadata", root, ("mainConvergence", main), ("locationsConvergence", locations));
            // Each event field gets a new empty event instead of being left unset.
            SceneBuilder.Add<PointerEventsDispatcherWorld>("PointerEvents", root, ("convergence", main),
                ("onAwake", new UnityEvent<PointerEventsDispatcherWorld>()), ("onDown", new UnityEvent()), ("onUp", new UnityEvent()),
                ("onClickOrTap", new UnityEvent()), ("onLongPress", new UnityEvent()));

            var title = Text<TextMeshProUGUI>("LocationTitle", root);
            var onTitle = new UnityEvent<string>();
            // A null title shows as an empty string.
            onTitle.AddListener(text => title.SetText(text ?? ""));
            // The same title reaches the HUD's location nameplate through HudScene.LocationName,
            // which stays null until HudScene.Build has run.
            onTitle.AddListener(HudScene.LocationName.PublishMethod);
            SceneBuilder.Add<LocationNameplateKostylchik>("Nameplate", root, ("onLocationTitleChange", onTitle));
            var arrow = SceneBuilder.Add<SpriteRenderer>("QuestArrow", root);
            arrow.enabled = false;
            var arrowSprites = new Sprite[9];
            // Nine blank sprites, arrow0 to arrow8, fill the arrow's sprites by step.
            for (var i = 0; i < arrowSprites.Length; i++) arrowSprites[i] = Placeholder("arrow" + i);
            SceneBuilder.Add<QuestArrowKostylchik>("QuestArrowKostylchik", root, ("grid", grid), ("renderers", new Renderer[] { arrow }),
                ("arrowRenderer", arrow), ("arrowTransform", arrow.transform), ("RotationStepsCount", 8), ("arrowSpritesByStep", arrowSprites));

            // The actor prefab is given an empty array of preloader renderers rather than none.
            var actor = ViewBuilder.Prefab<LocationsActor>("Actor", ("preloaderRenderers", new Renderer[0]));
            // The label field starts with this format text, carrying the %nickname% and %level%
            // tokens.
            SceneBuilder.Get<TextMeshPro>(actor, "labelField").text = "%nickname% [%level%]";
            SceneBuilder.Set(actor, "sequencePlayer", Sequence(SceneBuilder.Get<SpriteRenderer>(actor, "spriteRenderer")));
            var actors = new GameObject("Actors").transform;
            actors.SetParent(root, false);
            // Actors are placed in this container, with the Actors sorting layer name and a
            // movement time of 0.25.
            SceneBuilder.Add<LocationsActors>("LocationsActors", root, ("actorPrefab", actor), ("actorsContainer", actors), ("grid", grid),
                ("sortingLayerName", "Actors"), ("movementTime", 0.25f));

            var locationsObject = ViewBuilder.Prefab<LocationsObject>("Object");
            // Objects get their sequence player the same way as actors, on their sprite renderer's
            // object.
            SceneBuilder.Set(locationsObject, "sequencePlayer", Sequence(SceneBuilder.Get<SpriteRenderer>(locationsObject, "spriteRenderer")));
            var objects = new GameObject("Objects").transform;
            objects.SetParent(root, false);
            SceneBuilder.Add<LocationsObjectsFactory>("ObjectsFactory", root, ("convergences", convergences), ("locationsObjectPrefab", locationsObject),
                ("locationsObjectsContainer", objects));
            SceneBuilder.Add<LocationsObjects>("LocationsObjects", root, ("mainConvergence", main), ("locationsConvergence", locations), ("grid", grid),
                ("layersMapping", layersMapping));

            SceneBuilder.Add<LocationsBackgroundsFactory>("BackgroundsFactory", root);
            // The cells tilemap is passed as the grid tilemap together with its renderer; the
            // three tiles are blank named tiles.
            SceneBuilder.Add<LocationsBackgrounds>("LocationsBackgrounds", root, ("grid", grid), ("backgroundsTilemap", backgrounds), ("gridTilemap", cells),
                ("cloudsTilemap", clouds), ("noLocationMarksTilemap", noLocationMarks), ("gridTilemapRenderer", cellsRenderer),
                ("hexagonTile", Tile("hexagon")), ("cloudsTile", Tile("clouds")), ("noLocationMarkTile", Tile("noLocation")));

            var indicator = ViewBuilder.Prefab<LocationsBattleIndicator>("BattleIndicator");
            // The indicator's two count events write into child texts, allies and enemies, created
            // here on the prefab.
            SceneBuilder.Get<UnityEvent<string>>(indicator, "onUpdateAlliesCount").AddListener(Text<TextMeshPro>("allies", indicator.transform).SetText);
            SceneBuilder.Get<UnityEvent<string>>(indicator, "onUpdateEnemiesCount").AddListener(Text<TextMeshPro>("enemies", indicator.transform).SetText);
            var indicators = new GameObject("BattleIndicators").transform;
            indicators.SetParent(root, false);
            SceneBuilder.Add<LocationsBattleIndications>("LocationsBattleIndications", root, ("mainConvergence", main), ("locationsConvergence", locations),
                ("grid", grid), ("battleIndicatorPrefab", indicator), ("battleIndicatorsContainer", indicators));

            var gridCursor = ViewBuilder.Build<LocationsGridCellIndicator>("GridCursor", root);
            var cursorHint = Text<TextMeshPro>("hint", gridCursor.transform);
            // The grid cursor's hint text is set when shown and emptied when hidden, rather than
            // disabled.
            SceneBuilder.Get<UnityEvent<string>>(gridCursor, "onLocationHintShowText").AddListener(cursorHint.SetText);
            SceneBuilder.Get<UnityEvent>(gridCursor, "onLocationHintHide").AddListener(() => cursorHint.SetText(""));
            var hint = ViewBuilder.Build<LocationsOverObjectHint>("ObjectHint", root, ("mainConvergence", main));
            var hintText = Text<TextMeshPro>("text", hint.transform);
            // The object hint's text works the same way: set on show, emptied on hide.
            SceneBuilder.Get<UnityEvent<string>>(hint, "onShowText").AddListener(hintText.SetText);
            SceneBuilder.Get<UnityEvent>(hint, "onHide").AddListener(() => hintText.SetText(""));
            // The interactions get a second cell indicator for the destination, the footsteps
            // tilemap and tile, an action indicator fed by ActionIcons, and a movement sending
            // interval of 0.1.
            SceneBuilder.Add<LocationsInteractions>("LocationsInteractions", root, ("locationsConvergence", locations), ("mainConvergence", main),
                ("grid", grid), ("gridCursor", gridCursor), ("destinationIndicator", ViewBuilder.Build<LocationsGridCellIndicator>("Destination", root)),
                ("footstepsTilemap", footsteps), ("footstepsTile", Tile("footsteps")), ("hint", hint),
                ("actionIndicator", ViewBuilder.Build<LocationsActionIndicator>("ActionIndicator", root, ("animatorControllersByIndex", ActionIcons()))),
                ("onCellInfoTriggered", new UnityEvent<LocationsCellInfoContext>()), ("movementSendingInterval", 0.1f), ("cameraa", camera));

            SceneBuilder.Add<LocationsViewport>("Viewport", root, ("locationsGrid", grid), ("cameraa", camera), ("panoramicRangeFactor", 0.5f),
                ("panoramicSmoothFactor", 10f));
            SceneBuilder.Add<LocationsPinchZoom>("PinchZoom", root, ("mainConvergence", main), ("zoomSpeed", 0.001f));
        }

        /// <summary>
        /// The action indicator's animation per action icon id (a map object's ActionIconId, one of the admin's
        /// actionicons.xml, which the editor offers): a blank one named after the icon's label; 0 is no icon.
        /// </summary>
        private static RuntimeAnimatorController[] ActionIcons() => new[] { null, new RuntimeAnimatorController { name = "Enter" } };

        /// <summary>The sprite sequence that plays a view's PVR art, on the object of its sprite renderer.</summary>
        private static PvrSpriteSequence Sequence(SpriteRenderer renderer)
        {
            // The sequence is added on the renderer's own object and set to drive that renderer,
            // so callers only store the returned sequence in their view's field.
            var sequence = renderer.gameObject.AddComponent<PvrSpriteSequence>();
            SceneBuilder.Set(sequence, "spriteRenderer", renderer);
            return sequence;
        }

        private static T Text<T>(string name, Transform parent) where T : TMP_Text
        {
            // Each text is a new bare object under the parent, keeping its local position because
            // SetParent is called with false.
            var text = new GameObject(name).AddComponent<T>();
            text.transform.SetParent(parent, false);
            return text;
        }

        private static Tile Tile(string name)
        {
            // Tiles are created at runtime as ScriptableObject instances, told apart only by name.
            var tile = ScriptableObject.CreateInstance<Tile>();
            tile.name = name;
            return tile;
        }

        private static Sprite Placeholder(string name)
        {
            // Each sprite wraps its own 1 by 1 texture, its rect covering the whole texture and
            // its pivot at the bottom left corner.
            var sprite = Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }
    }
}

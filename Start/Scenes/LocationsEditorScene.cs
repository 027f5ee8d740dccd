/*
 * Builds the locations editor scene in order: the main and locations shortcuts over Boot.Registry,
 * the sorting layers, an event system and update registry, the shared services, then the editor's
 * objects under one root. The factories, the entry prefab, the selection component and the
 * tilemaps are made before the LocationsEditor and properties panel that take them. Both of those
 * share one connector asset, whose own convergence is a fresh asset rather than the main registry.
 * Every tile is a blank named Tile and every tilemap a child of the hex grid, so all cells follow
 * the grid's layout.
 */
using System.Collections.Generic;
using com.rensavik.Unity.Convergence;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.CacheBreaking;
using Prividex.Code.Modules.Locations.Backgrounds;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.LocationsConvergenceShortcut;
using Prividex.Code.Modules.Locations.Objects;
using Prividex.Code.Modules.LocationsEditor;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.PvrSequence;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using MyUpdateRegistry = com.rensavik.Unity.MyUpdate.MyUpdateRegistry;

namespace Start.Scenes
{
    /// <summary>
    /// The staff's locations editor (160), run instead of the game (`Start [port] LocationsEditor`): the shared
    /// services and dialogs, the hex grid with the location's backgrounds, clouds and the properties panel's tilemaps
    /// (grid, access, viscosity, level, races), the objects' and backgrounds' factories (their registries are the
    /// editor's one), the editor with its objects list, selection and properties, and its save button. It edits
    /// location 1; its hosts (the game's and the admin's) are settings, here the game server's (the stand-in).
    /// </summary>
    internal static class LocationsEditorScene
    {
        /// <summary>
        /// Passed to the editor as its debugLocationId.
        /// </summary>
        public const int LocationId = 1;

        public static void Build()
        {
            var registry = Boot.Registry;
            (string, object) Convergence = ("convergence", registry);
            SceneBuilder.Asset<MainConvergence>(Convergence);
            SceneBuilder.Asset<LocationsConvergence>(Convergence);
            // Adds the six sorting layers the layers mapping names, skipping any the project
            // already has, so building again adds no duplicates.
            foreach (var layer in new[] { "Bottom", "BelowActors", "Actors", "AboveActors", "Top", "Debug" })
                if (!SortingLayer.ProjectLayerNames.Contains(layer)) SortingLayer.ProjectLayerNames.Add(layer);
            // An event system is added only when none is current, so a scene that has one does not
            // get a second.
            if (EventSystem.current == null) SceneBuilder.Add<EventSystem>("EventSystem");
            // The update registry gets an empty doAfterAwake event rather than none.
            SceneBuilder.Add<MyUpdateRegistry>("MyUpdate", Convergence, ("doAfterAwake", new UnityEvent()));
            ServicesScene.Build();
            SceneBuilder.Add<CacheBreakersProvider>("CacheBreakers", ("convergences", new List<AbstractConvergence> { registry }));

            var root = new GameObject("LocationsEditor").transform;
            var camera = SceneBuilder.Add<Camera>("EditorCamera", root);
            camera.gameObject.tag = "MainCamera";
            var grid = SceneBuilder.Add<Grid>("Grid", root);
            grid.cellLayout = GridLayout.CellLayout.Hexagon;
            grid.cellSize = new Vector3(60, 44, 1);
            // A y scale of -1 flips the grid, so rows grow downwards on screen.
            grid.transform.localScale = new Vector3(1, -1, 1);
            // Every tilemap made through this local function is a child of the grid, so it takes
            // the hexagon layout and the flipped axis.
            Tilemap Tilemap(string name) => SceneBuilder.Add<Tilemap>(name, grid.transform);
            var layersMapping = SceneBuilder.Asset<LocationsLayersMapping>(("bottomLayerName", "Bottom"), ("belowActorsLayerName", "BelowActors"),
                ("actorsLayerName", "Actors"), ("aboveActorsLayerName", "AboveActors"), ("topLayerName", "Top"), ("debugLayerName", "Debug"));

            var locationsObject = ViewBuilder.Prefab<LocationsObject>("Object");
            // The object's sprite renderer is a private field, read by reflection so a sequence
            // player can be added on the renderer's own object and pointed back at it.
            var renderer = (SpriteRenderer) typeof(LocationsObject).GetField("spriteRenderer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(locationsObject);
            var sequence = renderer.gameObject.AddComponent<PvrSpriteSequence>();
            SceneBuilder.Set(sequence, "spriteRenderer", renderer);
            SceneBuilder.Set(locationsObject, "sequencePlayer", sequence);
            var objects = new GameObject("Objects").transform;
            objects.SetParent(root, false);
            SceneBuilder.Add<LocationsObjectsFactory>("ObjectsFactory", root, ("convergences", new List<AbstractConvergence> { registry }),
                ("locationsObjectPrefab", locationsObject), ("locationsObjectsContainer", objects));
            SceneBuilder.Add<LocationsBackgroundsFactory>("BackgroundsFactory", root);

            // The editor's parts share this connector, whose registry is a new Convergence asset
            // rather than the main one.
            var connector = SceneBuilder.Asset<LocationsEditorConnector>(("editorConvergence", SceneBuilder.Asset<Convergence>()));
            var entry = ViewBuilder.Prefab<LocationsEditorObjectEntry>("Entry", ("labelFormat", "%id% %label%"), ("editorConnector", connector));
            var label = new GameObject("label").AddComponent<TextMeshProUGUI>();
            // The entry's private onLabelChange event is read by reflection and wired to this
            // child text, so each label change reaches the screen.
            label.transform.SetParent(entry.transform, false);
            ((UnityEvent<string>) typeof(LocationsEditorObjectEntry).GetField("onLabelChange", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(entry)).AddListener(label.SetText);
            var entries = new GameObject("Entries").transform;
            entries.SetParent(root, false);
            // The selection component gets the same connector and camera as the editor and
            // properties panel.
            var selection = ViewBuilder.Build<LocationsEditorDirectSelectionAndMovement>("Selection", root, ("editorConnector", connector), ("cameraa", camera));
            var editor = SceneBuilder.Add<LocationsEditor>("Editor", root, ("mainConvergence", registry), ("backgroundsTilemap", Tilemap("Backgrounds")),
                ("cloudsTilemap", Tilemap("Clouds")), ("neighboursBackgroundsTint", Color.gray), ("cloudsTile", Tile("clouds")), ("layersMapping", layersMapping),
                ("connector", connector), ("objectEntryPrefab", entry), ("objectsEntriesContainer", entries), ("directSelectionAndMovement", selection),
                ("debugLocationId", LocationId), ("mainHost", Boot.ServerUrl), ("adminkaHost", Boot.ServerUrl));

            Tile[] Tiles(string name, int count)
            {
                var tiles = new Tile[count];
                // Tiles("level", 256) gives level0 to level255, so each index in the array holds
                // the tile named with that index.
                for (var i = 0; i < count; i++) tiles[i] = Tile(name + i);
                return tiles;
            }
            // The properties panel gets its own tilemaps under the grid; the two viscosity sets
            // hold 128 tiles each and the level set 256, indexed from 0.
            ViewBuilder.Build<LocationsEditorProperties>("Properties", root, ("mainConvergence", registry), ("connector", connector), ("cameraa", camera),
                ("gridViewTilemap", Tilemap("GridView")), ("gridTile", Tile("hexagon")), ("accessTilemap", Tilemap("Access")), ("accessTile", Tile("access")),
                ("viscosityTilemap", Tilemap("Viscosity")), ("unsafeViscosityTiles", Tiles("unsafe", 128)), ("safeViscosityTiles", Tiles("safe", 128)),
                ("levelTilemap", Tilemap("Level")), ("levelTiles", Tiles("level", 256)), ("racePassabilityTilemap", Tilemap("Races")),
                ("commonRacePassabilityTile", Tile("common")), ("humanRacePassabilityTile", Tile("human")), ("dwarfRacePassabilityTile", Tile("dwarf")));

            // The save button, as the scene wires it to the editor's Save.
            var save = SceneBuilder.Add<Button>("Save", root);
            save.onClick.AddListener(editor.Save);
        }

        private static Tile Tile(string name)
        {
            // Tiles are created at runtime as ScriptableObject instances, told apart only by name.
            var tile = ScriptableObject.CreateInstance<Tile>();
            tile.name = name;
            return tile;
        }
    }
}

/*
 * Builds the world map window from code. Two icon prefabs and a location prefab are made first and
 * handed to the map. The map's scroll area, viewport, cheats and two hints are then filled in, and
 * ClansScene.Window registers it. Icon fills the icon's two private lookup fields by reflection,
 * and Hinted puts a hint invoker, with its own pointer dispatcher, on a prefab's root.
 */
using System;
using System.Collections;
using System.Reflection;
using Prividex.Code.Common.MyInput;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.WorldMap;
using UnityEngine;

namespace Start.Scenes
{
    /// <summary>
    /// The world map window (Uis.WorldMap) in its plainest form: the map with its location tile, object icon and
    /// hint part prefabs, its cheats and its two hints. Nothing in the code opens it but by its id, through the UI manager.
    /// </summary>
    internal static class WorldMapScene
    {
        public static void Build()
        {
            var registry = Boot.Registry;
            (string, object)[] Converged = { ("convergenceScriptableObject", registry), ("registerInConvergence", true) };

            // The object icon carries a hint invoker that points back at the icon itself. It is
            // the only invoker here given the registerInConvergence entry.
            var icon = Icon("icon");
            Hinted<WorldMapLocationObjectHintInvoker>(icon, ("locationObjectIcon", icon), Converged[1]);
            // The player icon is a second, separate Icon prefab, and it gets no hint invoker.
            var location = ViewBuilder.Prefab<WorldMapLocation>("location", ("locationObjectIconPrefab", icon), ("playerLocationObjectIconPrefab", Icon("player")));
            Hinted<WorldMapLocationHintInvoker>(location, ("location", location));
            // The location gets its own Grid with 20 by 20 cells on x and y and none on z, and
            // that Grid is assigned to its locationGrid field.
            var grid = location.gameObject.AddComponent<Grid>();
            grid.cellSize = new Vector3(20, 20, 0);
            SceneBuilder.Set(location, "locationGrid", grid);

            var map = ViewBuilder.Prefab<WorldMap>("WorldMap", Converged[0], Converged[1], ("mapGridSize", new Vector2Int(300, 200)), ("locationPrefab", location));
            // The scroll rect is fetched as a plain Component so that a RectTransform can be added
            // to its object.
            SceneBuilder.Get<Component>(map, "scrollRect").gameObject.AddComponent<RectTransform>();
            var viewPort = SceneBuilder.Get<RectTransform>(map, "viewPort");
            // The viewport is resized around its current anchors, to 1280 wide and 720 high.
            viewPort.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1280);
            viewPort.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 720);
            // The cheats receive only the registry, without the registerInConvergence entry that
            // the map and both hints get.
            SceneBuilder.Set(map.gameObject.AddComponent<WorldMapCheats>(), "convergence", registry);
            var hints = SceneBuilder.Get<RectTransform>(map, "hintsContainer");
            // Both hints are built under the map's hintsContainer, so they belong to the map's
            // hierarchy.
            ViewBuilder.Build<WorldMapLocationHint>("locationHint", hints, Converged).gameObject.AddComponent<RectTransform>();
            ViewBuilder.Build<WorldMapLocationObjectIconHint>("objectHint", hints, Converged[0], Converged[1],
                ("hintPartPrefab", ViewBuilder.Prefab<WorldMapLocationObjectIconHintPart>("part"))).gameObject.AddComponent<RectTransform>();
            ClansScene.Window(map, Uis.WorldMap, UiLayers.Regular);
        }

        /// <summary>The hint invoker on a prefab's root, fed by the pointer's events on it.</summary>
        private static void Hinted<T>(Component prefab, params (string field, object value)[] fields) where T : Component
        {
            // Fields are set in this order: the registry, then a PointerEventsDispatcher added to
            // the same root, then the caller's pairs. A caller pair that uses one of the first two
            // names therefore wins.
            var invoker = prefab.gameObject.AddComponent<T>();
            SceneBuilder.Set(invoker, "convergenceScriptableObject", Boot.Registry);
            SceneBuilder.Set(invoker, "pointerEventsDispatcher", prefab.gameObject.AddComponent<PointerEventsDispatcher>());
            foreach (var (field, value) in fields) SceneBuilder.Set(invoker, field, value);
        }

        /// <summary>An icon prefab: a blank sprite named after each kind of icon (no art).</summary>
        private static WorldMapLocationObjectIcon Icon(string name)
        {
            var icon = ViewBuilder.Prefab<WorldMapLocationObjectIcon>(name);
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.NonPublic;
            // iconNameToIcon receives a fresh, empty instance of whatever type the field declares.
            var names = typeof(WorldMapLocationObjectIcon).GetField("iconNameToIcon", fields);
            names.SetValue(icon, Activator.CreateInstance(names.FieldType));
            var sprites = typeof(WorldMapLocationObjectIcon).GetField("iconToSprite", fields);
            var list = (IList)Activator.CreateInstance(sprites.FieldType);
            // The entry type is read as the first generic argument of iconToSprite's declared
            // type, so that field has to be a generic list type.
            var helper = sprites.FieldType.GetGenericArguments()[0];
            // There is one entry per Icons value, so an enum of n values yields n entries. Each
            // entry gets its own blank 16 by 16 sprite, named after the value, with its pivot at
            // the lower-left corner.
            foreach (var kind in Enum.GetValues(typeof(WorldMapLocationObjectIcon.Icons)))
            {
                var sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), Vector2.zero);
                sprite.name = kind.ToString();
                // Passing true lets Activator use a non-public parameterless constructor.
                var entry = Activator.CreateInstance(helper, true);
                helper.GetField("icon", fields).SetValue(entry, kind);
                helper.GetField("sprite", fields).SetValue(entry, sprite);
                list.Add(entry);
            }
            sprites.SetValue(icon, list);
            return icon;
        }
    }
}

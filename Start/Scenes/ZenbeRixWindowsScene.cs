using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.UI;
using ZenbeRix.Rating.Scripts;

namespace Start.Scenes
{
    /// <summary>
    /// Part 004's windows among the UI manager's prefabs: the ratings.
    /// </summary>
    internal static class ZenbeRixWindowsScene
    {
        private static (string, object) Converged => ("convergenceScriptableObject", Boot.Registry);

        public static void Build()
        {
            Rating();
        }

        /// <summary>
        /// The ratings: category, period and type tabs, the description with its times, the rows (cloned from a row kept
        /// with the tab templates, under an inactive holder) and the player's own row.
        /// </summary>
        private static void Rating()
        {
            var window = Window<RatingBindings>("Rating", Uis.Rating);
            var templates = Child(window.transform, "Templates");
            templates.gameObject.SetActive(false);
            foreach (var name in new[] { "commonContainer", "categoryTabGroup", "typeTabGroup", "ratingDescriptionGroup", "ratingContent", "ratingScrollView" })
                Ui(window.transform.Find(name).gameObject);
            window.CategoryTabGroup.gameObject.AddComponent<MyHorizontalLayoutGroup>();
            window.TypeTabGroup.gameObject.AddComponent<MyVerticalLayoutGroup>();
            window.TypeTabGroup.gameObject.AddComponent<ContentSizeFitter>();
            window.RatingDescriptionGroup.AddComponent<MyVerticalLayoutGroup>();
            window.RatingDescriptionGroup.AddComponent<LayoutElement>();
            window.RatingScrollView.verticalScrollbar = Child(window.RatingScrollView.transform, "scrollbar").gameObject.AddComponent<Scrollbar>();

            window.CategoryTab.transform.SetParent(templates, false);
            window.CategoryTab.gameObject.AddComponent<RatingCategoryTabCompound>();
            SceneBuilder.Set(window.CategoryTab.GetComponent<RatingCategoryTabCompound>(), "label", Child(window.CategoryTab.transform, "label").gameObject.AddComponent<TMPro.TextMeshProUGUI>());
            window.TypeTab.transform.SetParent(templates, false);
            window.TypeTab.gameObject.AddComponent<RatingTypeTabCompound>();
            SceneBuilder.Set(window.TypeTab.GetComponent<RatingTypeTabCompound>(), "label", Child(window.TypeTab.transform, "label").gameObject.AddComponent<TMPro.TextMeshProUGUI>());
            foreach (var (tab, active) in new[] { (window.CurrentPeriodTab, true), (window.LastPeriodTab, false) })
            {
                SceneBuilder.Set(tab, "tabGroup", window.PeriodTabGroup);
                SceneBuilder.Set(tab, "isActive", active);
            }

            var sprites = Enumerable.Range(1, 2).Select(race => Sprite.Create(new Texture2D(1, 1) { name = "race" + race }, new Rect(0, 0, 1, 1), Vector2.zero)).ToList();
            RatingItemCompound Row(string name, Transform parent)
            {
                var row = ViewBuilder.Build<RatingItemCompound>(name, parent, Converged, ("raceIcons", sprites));
                Ui(row.gameObject);
                row.gameObject.AddComponent<Image>();
                return row;
            }
            var item = Row("ratingItem", templates);
            var player = Row("playerRatingItem", window.transform);
            Object.DestroyImmediate(window.RatingItem);
            Object.DestroyImmediate(window.PlayerRatingItem);
            SceneBuilder.Set(window, "ratingItem", item.gameObject);
            SceneBuilder.Set(window, "playerRatingItem", player.gameObject);

            SceneBuilder.Set(window.gameObject.AddComponent<RatingMainDataProvider>(), "convergenceScriptableObject", Boot.Registry);
            SceneBuilder.Set(window.gameObject.AddComponent<RatingMainCompound>(), "convergenceScriptableObject", Boot.Registry);
            ViewBuilder.CloseButton(Child(window.transform, "close"));
        }

        /// <summary>A window prefab in the UI manager's list, opened on the regular layer.</summary>
        private static T Window<T>(string name, Uis ui, params (string field, object value)[] fields) where T : Component
        {
            var window = ViewBuilder.Prefab<T>(name, fields);
            Ui(window.gameObject);
            var config = window.gameObject.AddComponent<ViewUiConfig>();
            SceneBuilder.Set(config, "ui", ui);
            SceneBuilder.Set(config, "layer", UiLayers.Regular);
            ServicesScene.UiPrefabs.Add(window.gameObject);
            return window;
        }

        private static void Ui(GameObject go)
        {
            if (!go.GetComponent<RectTransform>()) go.AddComponent<RectTransform>();
        }

        private static Transform Child(Transform parent, string name)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child.transform;
        }
    }
}

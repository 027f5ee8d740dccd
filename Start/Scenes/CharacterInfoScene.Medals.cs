using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.UI.Tabs;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VelroLix.CharacterInfo;
using VelroLix.Common.UI.OptimizedList;
using VelroLix.Rewards;
using VelroLix.Rewards.BuyMedalWindow;
using Tab = Prividex.Code.Common.UI.Tabs.Tab;

namespace Start.Scenes
{
    internal static partial class CharacterInfoScene
    {
        /// <summary>The profile's medals tab (007's Rewards): the header (search, stats, filters, the wallet, an info button
        /// whose panel shows on hover), a tab button and a medals grid per tab (permanent medals, achievements, by the hour),
        /// and the overlays a medal's click opens: the shade, the medal hint (the Rewards scene's) and the buy-medal window.</summary>
        private static void Medals(CharacterInfoController profile, RewardsController rewards)
        {
            // The tab shows a holder: the controller stays active, as its loader drops what comes for a hidden one.
            var holder = Child<RectTransform>(profile.transform, "medals");
            rewards.transform.SetParent(holder, false);
            var tabs = profile.transform.Find("tabs");
            ViewBuilder.Build<Tab>("medalsTab", tabs, ("tabGroup", tabs.GetComponent<TabGroup>()), ("isActive", false),
                ("linkActivityWithThese", new List<GameObject> { holder.gameObject }));
            holder.gameObject.SetActive(false);
            SceneBuilder.Get<GameObject>(rewards, "_preloaderView").SetActive(false);

            var header = SceneBuilder.Get<HeaderView>(SceneBuilder.Get<HeaderController>(rewards, "_headerController"), "_view");
            var wallet = SceneBuilder.Get<YourWalletView>(header, "_yourWalletView");
            var layout = SceneBuilder.Get<VelroLix.SimpleHorizontalLayoutView>(wallet, "_simpleHorizontalLayoutController");
            Replace(layout, "_selfRectTransform", Rects(layout).GetComponent<RectTransform>());
            foreach (var money in new[] { "crystals", "coins" })
            {
                var text = SceneBuilder.Get<TMPro.TextMeshProUGUI>(wallet, $"_{money}Text");
                text.transform.SetParent(layout.transform, false);
                Replace(wallet, $"_{money}RectTransform", Rects(text).GetComponent<RectTransform>());
            }
            SceneBuilder.Get<GameObject>(ViewBuilder.Build<MedalInfoButtonHintController>("infoButton", header.transform), "infoView").SetActive(false);

            var medal = Rects(ViewBuilder.Prefab<MedalController>("medal", Convergence));
            var view = SceneBuilder.Get<MedalView>(medal, "_view");
            SceneBuilder.Set(view, "convergenceScriptableObject", Boot.Registry);
            foreach (var material in new[] { "colored", "grayscaled" })
                SceneBuilder.Set(view, $"_{material}Material", new Material((Shader)null) { name = material });
            ViewBuilder.Add<MedalPointerInteractionController>(medal, Convergence, ("_button", medal.gameObject.AddComponent<Button>()));
            foreach (var (field, tab) in new[] { ("_permanentMedalsTab", RewardTab.PermanentMedals), ("_permanentAchievementsTab", RewardTab.PermanentAchievements),
                         ("_temporaryMedalsAndAchievementsTab", RewardTab.TemporaryMedalsAndAchievements) })
                MedalsTab(SceneBuilder.Get<RewardsTabController>(rewards, field), tab, medal.gameObject);

            SceneBuilder.Get<GameObject>(profile, "shadeObject").AddComponent<Button>().gameObject.SetActive(false);
            Replace(profile, "medalHint", RewardsScene.Hint);
            var hours = ViewBuilder.Prefab<BuyMedalHoursToggleCompound>("hours", Convergence);
            Replace(hours, "_toggle", hours.gameObject.AddComponent<Toggle>());
            var window = ViewBuilder.Add<BuyMedalWindowCompound>(SceneBuilder.Get<GameObject>(profile, "buyMedalWindow").transform, Convergence,
                ("_hoursTogglePrefab", Rects(hours).gameObject), ("_separatorPrefab", ViewBuilder.Prefab<RectTransform>("separator").gameObject));
            // The window's parts lie in its view, shown while a medal is bought.
            var shown = SceneBuilder.Get<GameObject>(window, "_view").transform;
            foreach (var part in window.transform.Cast<Transform>().ToList())
                if (part != shown) part.SetParent(shown, false);
            shown.gameObject.SetActive(false);
        }

        /// <summary>A medals tab: its button, whose picture shows it active, and its scroll view, shown while the tab is: the
        /// medals bought by the hour and still running above a line, then all the tab's medals, each a grid of 55 in 400.</summary>
        private static void MedalsTab(RewardsTabController controller, RewardTab tab, GameObject medal)
        {
            var view = SceneBuilder.Get<RewardsTabView>(controller, "_view");
            foreach (var part in new Component[] { controller, view }) SceneBuilder.Set(part, "_tab", tab);
            foreach (var (field, state) in new[] { ("_activeImage", "active"), ("_passiveImage", "passive") })
                SceneBuilder.Set(view, field, Sprite.Create(new Texture2D(1, 1) { name = state }, new Rect(0, 0, 1, 1), Vector2.zero));
            var scroll = SceneBuilder.Get<GameObject>(controller, "_scrollViewGo");
            var content = SceneBuilder.Get<RectTransform>(view, "_allParent");
            content.SetParent(scroll.transform, false);
            SceneBuilder.Get<RectTransform>(view, "_separatorLine").SetParent(content, false);
            var viewport = Child<RectTransform>(scroll.transform, "viewport");
            viewport.sizeDelta = new Vector2(400, 400);
            var scrollRect = scroll.AddComponent<ScrollRect>();
            foreach (var (parent, list, own, prefab, changed) in new (string, string, string, string, UnityAction<OptimizedListElementState>)[] {
                         ("_topMedalsParent", "_topOptimizedList", "_topList", "_topMedalPrefab", controller.OnTopMedalStateChange),
                         ("_allMedalsParent", "_bottomOptimizedList", "_bottomList", "_allMedalPrefab", controller.OnBottomMedalStateChange) })
            {
                var medals = SceneBuilder.Get<RectTransform>(view, parent);
                medals.SetParent(content, false);
                medals.sizeDelta = new Vector2(400, 0);
                var changes = new OptimizedListElementStateUnityEvent();
                changes.AddListener(changed);
                var grid = ViewBuilder.Build<OptimizedList>(list, scroll.transform, ("_layout", OptimizedListLayout.Grid), ("_elementWidth", 55f),
                    ("_elementHeight", 55f), ("_marginX", 2f), ("_marginY", 2f), ("_parent", content), ("_container", medals), ("_viewportRect", viewport),
                    ("_scrollRect", scrollRect), ("_onElementStateChangeUnityEvent", changes));
                Replace(view, list, grid);
                foreach (var (field, value) in new (string, object)[] { (own, grid), (parent, medals), (prefab, medal) }) Replace(controller, field, value);
            }
        }
    }
}

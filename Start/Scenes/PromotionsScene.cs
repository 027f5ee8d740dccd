using System.Collections.Generic;
using Prividex.Code.Common.MyInput;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.PositionCorrection;
using Prividex.Code.Modules.UI.SimpleHint;
using UnityEngine;
using UnityEngine.UI;
using VelroLix.PromotionalIcons;
using ZenbeRix.Common.Scripts.HTMLGameObjectBuilder;
using ZenbeRix.PromoIcons.Scripts;
using ZenbeRix.TempEffects.Scripts;

namespace Start.Scenes
{
    /// <summary>
    /// The mandatory "Promotions" scene: the temporary effects (206: the loader, the panel with its list of effects, the
    /// hint and the info window of an effect) and the promo icons (188's panel with its icons, fed by 007's loader).
    /// </summary>
    internal static class PromotionsScene
    {
        public static void Build()
        {
            TempEffects();
            PromoIcons();
        }

        /// <summary>
        /// The effects' panel: the count, the buttons that open and close the list, the list (each effect an item with its
        /// time's shadow, cloned from one kept under an inactive holder); hovering an effect shows its hint, a click its
        /// info window.
        /// </summary>
        private static void TempEffects()
        {
            var root = ViewBuilder.Ui(new GameObject("TempEffects")).transform;
            var templates = ViewBuilder.Child<RectTransform>(root, "Templates");
            templates.gameObject.SetActive(false);
            var effect = ViewBuilder.Build<TempEffectItemController>("effect", templates);
            ViewBuilder.Ui(effect.gameObject);
            var item = ViewBuilder.Build<Prividex.Code.Modules.UI.ItemWorks.Item.Item>("_item", effect.transform);
            ViewBuilder.Ui(item.gameObject);
            SceneBuilder.Set(effect, "_item", item);
            var invoker = item.gameObject.AddComponent<TempEffectItemInfoInvoker>();
            SceneBuilder.Set(invoker, "_pointerEventsDispatcher", item.gameObject.AddComponent<PointerEventsDispatcher>());
            SceneBuilder.Set(invoker, "_item", item);
            item.transform.Find("button").GetComponent<Button>().onClick.AddListener(invoker.ShowInfoUi);

            var bindings = ViewBuilder.Build<TempEffectsWindowBindings>("bindings", root, ("_itemPrototype", effect));
            foreach (var field in new Component[] { bindings.EffectsCounterLabel, bindings.OpenListButton, bindings.CloseListButton, bindings.ListGroupTransform })
                ViewBuilder.Ui(field.gameObject).SetParent(bindings.ViewTransform, false);
            bindings.ListContent.SetParent(bindings.ListGroupTransform, false);
            var window = SceneBuilder.Add<TempEffectsWindowController>("TempEffectsWindow", root, ("_bindings", bindings));
            SceneBuilder.Add<TempEffectsLoaderController>("TempEffectsLoader", root, ("_windowController", window));

            // The hint: an effect's info under a root shown while it is on, faded through its canvas group.
            var holder = new GameObject("TempEffectItemInfoHint");
            holder.SetActive(false);
            var hintRoot = ViewBuilder.Child<RectTransform>(holder.transform, "itemInfoRoot");
            var manager = holder.AddComponent<TempEffectItemInfoManager>();
            SceneBuilder.Set(manager, "itemInfo", Inner(hintRoot));
            SceneBuilder.Set(manager, "itemInfoRoot", hintRoot.gameObject);
            SceneBuilder.Set(manager, "itemInfoRectTransform", hintRoot);
            SceneBuilder.Set(manager, "canvasGroup", hintRoot.gameObject.AddComponent<CanvasGroup>());
            holder.SetActive(true);

            // The info window: the effect's info in a scroll area, kept on screen; closing it tells the manager.
            var inner = Inner(null);
            var slave = ViewBuilder.Prefab<PositionCorrectionSlave>("positionCorrectionSlave");
            var info = ServicesScene.Window<TemEffectItemInfoUIBindings>("TempEffectItemInfo", Uis.TempItemInfoUi, ("_inner", inner), ("_positionCorrectionSlave", slave));
            inner.transform.SetParent(info.transform, false);
            ViewBuilder.Ui(slave.gameObject).SetParent(info.transform, false);
            SceneBuilder.Set(info.gameObject.AddComponent<TempEffectItemInfoUIPositioning>(), "_bindings", info);
            info.gameObject.AddComponent<TempEffectItemInfoUICloseCallResponder>();
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(info.transform, "close"));
        }

        /// <summary>An effect's info: its title, time left and description (rendered from its HTML).</summary>
        private static TempEffectItemInfoInner Inner(Transform parent)
        {
            var html = ViewBuilder.Prefab<HTMLBuilder>("_bodyHtmlBuilder");
            ViewBuilder.Ui(html.gameObject);
            var bindings = parent ? ViewBuilder.Build<TempEffectItemInfoInnerBindings>("bindings", parent, ("_bodyHtmlBuilder", html))
                : ViewBuilder.Prefab<TempEffectItemInfoInnerBindings>("bindings", ("_bodyHtmlBuilder", html));
            html.transform.SetParent(bindings.BodyTextGroupRoot.transform, false);
            SceneBuilder.Set(bindings, "_itemEntriesWithAlternatingBackgrounds", new List<GameObject> { bindings.ExpiryTextGroup, bindings.BodyTextGroupRoot });
            bindings.ExpiryTextField.transform.SetParent(bindings.ExpiryTextGroup.transform, false);
            bindings.ExpiryTextBackground.transform.SetParent(bindings.ExpiryTextGroup.transform, false);
            bindings.ActionsButton.transform.SetParent(bindings.ActionsButtonHolder.transform, false);
            var inner = parent ? ViewBuilder.Build<TempEffectItemInfoInner>("inner", parent, ("bindings", bindings))
                : ViewBuilder.Prefab<TempEffectItemInfoInner>("inner", ("bindings", bindings));
            if (!parent) bindings.transform.SetParent(inner.transform, false);
            return inner;
        }

        /// <summary>
        /// The promo icons' panel: the icons shown on top, the shared row of the others (each icon cloned from one kept under
        /// an inactive holder, its description a simple hint), and 007's loader, which loads them when all is ready and
        /// again at the period they give.
        /// </summary>
        private static void PromoIcons()
        {
            var root = ViewBuilder.Ui(new GameObject("PromoIcons")).transform;
            var templates = ViewBuilder.Child<RectTransform>(root, "Templates");
            templates.gameObject.SetActive(false);
            var icon = ViewBuilder.Build<PromoIconsItemController>("icon", templates);
            ViewBuilder.Ui(icon.gameObject);
            SceneBuilder.Set(icon, "_hint", ViewBuilder.Add<SimpleHintInvoker>(icon.transform.Find("_icon")));

            var bindings = ViewBuilder.Build<PromoIconsWindowBindings>("bindings", root, ("_itemPrototype", icon));
            foreach (var field in new Component[] { bindings.MainContent, bindings.CommonRow })
                ViewBuilder.Ui(field.gameObject).SetParent(bindings.ViewTransform, false);
            var window = SceneBuilder.Add<PromoIconsWindowController>("PromoIconsWindow", root, ("_bindings", bindings));
            var loader = ViewBuilder.Build<PromotionalIconsCompound>("PromotionalIcons", root, ("convergenceScriptableObject", Boot.Registry),
                ("registerInConvergence", true), ("_window", window),
                ("_locationPreloaderIsShowing", SceneBuilder.Asset<VelroLix.Values.Simple.BoolReactiveStatefulValue>()),
                ("_gameStates", SceneBuilder.Asset<VelroLix.GameStateReactiveStatefulValue>()));
            ViewBuilder.Ui(loader.gameObject);
            ViewBuilder.Ui(loader.transform.Find("_view").gameObject);
            ViewBuilder.Ui(loader.transform.Find("_topRightPanel").gameObject);
        }
    }
}

/*
 * Sets up the effects editor's scene. Services are bound to the shared registry, then the editor
 * view is built with its entry prefab and two preview battlefields, and the paths provider is
 * marked ready. Components take the registry either as a plain "convergence" field or as
 * "convergenceScriptableObject" with "registerInConvergence". That pair is split so the two editor
 * compounds can take the registry while opting out of registering.
 */
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.Battle;
using Prividex.Code.Modules.Battle.Battlefield;
using Prividex.Code.Modules.Battle.Battlefield.Effects;
using Prividex.Code.Modules.Battle.Battlefield.Effects.EffectsEditor;
using Prividex.Code.Modules.CacheBreaking;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.TexturesFactory;
using Prividex.Code.Modules.Tweener;
using Prividex.Code.Modules.XmlLoader;
using Prividex.Code.Common.Utils;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using MyUpdateRegistry = com.rensavik.Unity.MyUpdate.MyUpdateRegistry;

namespace Start.Scenes
{
    /// <summary>
    /// The ability effects' editor (016), a staff tool the program runs instead of the game (`Start [port] EffectsEditor`):
    /// the effects' collections from their descriptor, a battlefield of each race to preview an effect on, and the
    /// save to the main host's script. Its main host is a setting, here the game server's (the stand-in).
    /// </summary>
    internal static class EffectsEditorScene
    {
        public static void Build()
        {
            // Every binding below points at this one registry, so all services and both compounds
            // share the same registered parts.
            var registry = Boot.Registry;
            (string, object) Convergence = ("convergence", registry);
            (string, object)[] Converged = { ("convergenceScriptableObject", registry), ("registerInConvergence", true) };
            SceneBuilder.Asset<MainConvergence>(Convergence);
            // Adds an event system only when none is current, so the editor's UI gets input
            // without a second one.
            if (EventSystem.current == null) SceneBuilder.Add<EventSystem>("EventSystem");
            SceneBuilder.Add<MyUpdateRegistry>("MyUpdate", Convergence, ("doAfterAwake", new UnityEvent()));
            SceneBuilder.Add<HttpLoader>("HttpLoader", Convergence);
            SceneBuilder.Add<TweenerProxy>("Tweener", Convergence);
            SceneBuilder.Add<WebCache>("WebCache", Convergence);
            SceneBuilder.Add<TexturesProvider>("TexturesProvider", Convergence);
            SceneBuilder.Add<TexturesFactory>("TexturesFactory", Convergence);
            // Takes a list of convergences rather than a single one, here holding just the
            // registry.
            SceneBuilder.Add<CacheBreakersProvider>("CacheBreakers", ("convergences", new List<AbstractConvergence> { registry }));
            // Kept so it can be marked ready after the editor is built; its main host is the
            // server address set at boot.
            var paths = SceneBuilder.Add<EffectsEditorPathsProvider>("EditorPaths", Converged[0], Converged[1], ("mainHostUrl", Boot.ServerUrl));
            SceneBuilder.Add<FakeGameStateDataProvider>("GameState", Converged);
            SceneBuilder.Add<BattlePathsProvider>("BattlePaths", Converged);
            SceneBuilder.Add<BattleAbilityEffectsDataProvider>("Effects", Converged);
            SceneBuilder.Add<BattlefieldModelFactory>("BattlefieldModels", Convergence);
            SceneBuilder.Add<EffectsEditorBattlefieldNotifier>("PreviewField", Converged);

            var entry = ViewBuilder.Prefab<EffectsEditorEntryBindings>("Entry");
            // Built with no parent; the human and dwarf fields are small battlefields from the
            // battle scene, passed as prefabs for previews.
            var editor = ViewBuilder.Build<EffectsEditorBindings>("EffectsEditor", null, ("entryPrefab", entry.gameObject),
                ("humanFieldPrefab", BattleScene.Battlefield("SmallHumanBattlefield").gameObject),
                ("dwarfFieldPrefab", BattleScene.Battlefield("SmallDwarfBattlefield").gameObject));
            // Takes the registry with registration switched off, as the next compound does; its
            // queue is a new object carrying a queue processor.
            ViewBuilder.Add<BattleAbilitiesEffectsCompound>(editor, Converged[0], ("registerInConvergence", false),
                ("queue", new UnityEngine.GameObject("EffectsQueue").AddComponent<QueueProcessor>()));
            ViewBuilder.Add<EffectsEditorCompound>(editor, Converged[0], ("registerInConvergence", false));
            // The host is a setting: ready at once.
            paths.ReadyUp();
        }
    }
}

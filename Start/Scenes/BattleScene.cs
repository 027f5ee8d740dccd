/*
 * Builds the battle module in code, one object after another, through SceneBuilder and
 * ViewBuilder, with most parts bound to the shared Boot.Registry. Each (name, value) tuple names a
 * field and the value it receives. Converged passes the registry with a registerInConvergence flag
 * of true, and Convergence passes the registry alone. Build first creates the services and the
 * startup data providers. It then builds three battlefield prefabs with Battlefield, which
 * finishes each participant view through Participant, and hands those prefabs to both the
 * BattlefieldController and the tutorial window. Boot must already hold its registry and chat
 * values, since Build reads them at its start.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Battle;
using Prividex.Code.Modules.Battle.Battlefield;
using Prividex.Code.Modules.Battle.Battlefield.Abilities;
using Prividex.Code.Modules.Battle.Battlefield.Abilities.Hint;
using Prividex.Code.Modules.Battle.Battlefield.AbilitiesPrototypes;
using Prividex.Code.Modules.Battle.Battlefield.Atlassing;
using Prividex.Code.Modules.Battle.Battlefield.BattleEvents;
using Prividex.Code.Modules.Battle.Battlefield.Buffs;
using Prividex.Code.Modules.Battle.Battlefield.Config;
using Prividex.Code.Modules.Battle.Battlefield.Effects;
using Prividex.Code.Modules.Battle.Battlefield.Floats;
using Prividex.Code.Modules.Battle.Battlefield.Notifications;
using Prividex.Code.Modules.Battle.Battlefield.Participants;
using Prividex.Code.Modules.Battle.BattleLog;
using Prividex.Code.Modules.Battle.Client;
using Prividex.Code.Modules.CacheBreaking;
using Prividex.Code.Modules.OpenUrlWorkaround;
using Prividex.Code.Modules.PvrSequence;
using Prividex.Code.Modules.Socket;
using Prividex.Code.Modules.UI.BattleChaos;
using Prividex.Code.Modules.UI.BattleTutorial;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.SimpleHint;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using VelroLix.Chat.Interfaces;

namespace Start.Scenes
{
    /// <summary>
    /// The battle module: its services (game state, socket client, commands, field, abilities, buffs, notifications,
    /// floats, log, effects, chips and config), the battlefields (one prefab a size and race) with their views in
    /// their plainest form, the waiting, Battle Chaos and tutorial windows.
    /// </summary>
    internal static class BattleScene
    {
        /// <summary>
        /// Creates the battle objects in dependency order: services, then the data the application
        /// waits for, then the field and what acts on it, then the windows.
        /// </summary>
        public static void Build()
        {
            // Converged is an array so that its two entries can be passed one by one
            // (Converged[0], Converged[1]) ahead of extra fields where a call needs more values.
            var registry = Boot.Registry;
            (string, object) Convergence = ("convergence", registry);
            (string, object)[] Converged = { ("convergenceScriptableObject", registry), ("registerInConvergence", true) };

            // The container wraps the chat's JS actions so the battlefield controller can take
            // them as an ordinary field value.
            var chatJsActions = new JsActionReactiveValueSubscriberInterfaceInterfaceContainer();
            SceneBuilder.Set(chatJsActions, "_object", Boot.ChatValues.JsActions); // the chat's: its "battle_ended" makes the field check the game state

            // Each of these services gets the registry and is registered in it.
            SceneBuilder.Add<BattleSystemsController>("BattleSystems", Converged);
            SceneBuilder.Add<BattlePathsProvider>("BattlePaths", Converged);
            SceneBuilder.Add<BattleLocalizationProvider>("BattleLocalization", Converged);
            SceneBuilder.Add<BattleCommandsSender>("BattleCommandsSender", Converged);
            // The socket: the binary one outside WebGL, with the battle's framing of its bytes.
            var socket = new GameObject("BattleSocket");
            // The object stays inactive while its components are added, so Unity delays their
            // Awake and OnEnable until both the fragments processor and the facade exist.
            socket.SetActive(false);
            socket.AddComponent<BattleSocketDataFragmentsProcessor>();
            socket.AddComponent<SocketFacade>();
            socket.SetActive(true);
            // The client gets the registry without a registerInConvergence value, plus the socket
            // object, and is returned so it can be registered in the second registry below.
            var client = SceneBuilder.Add<BattleClientController>("BattleClient", Convergence, ("socketFacadeGameObject", socket));
            // The dispatcher takes the messages of every messages dispatcher its registry has: its own registry holds the
            // battle's client (and the bug reporter) only, as the main one has the locations' client too.
            var clients = SceneBuilder.Asset<com.rensavik.Unity.Convergence.Convergence>();
            // Only these two are registered in the separate registry, so the dispatcher reads
            // messages from the battle client and the bug reporter proxy only.
            clients.Register(client);
            clients.Register(registry.Ask<Prividex.Code.Modules.BugReporterProxy.Abstractions.IBugReporterProxy>());
            // The dispatcher reads from the clients registry with self-registration off, and is
            // then registered in the main registry by hand, so other parts can still find it
            // there.
            registry.Register(SceneBuilder.Add<BattleCommandsDispatcher>("BattleCommandsDispatcher", ("convergenceScriptableObject", clients),
                ("registerInConvergence", false)));
            SceneBuilder.Add<BattleEventsDispatcher>("BattleEvents", Convergence);
            // Only the registry is passed here, so registerInConvergence keeps whatever default
            // the component has.
            SceneBuilder.Add<BattleSoundsController>("BattleSounds", ("convergenceScriptableObject", registry));
            SceneBuilder.Add<BattlefieldModelFactory>("BattlefieldModels", Convergence);
            SceneBuilder.Add<AllBattleParticipantsModelFactory>("ParticipantsModels", Convergence);

            // What the application waits for before it starts: the chips, the config, the addressables, the effects and
            // the abilities' prototypes.
            SceneBuilder.Add<Prividex.Code.Modules.Battle.Battlefield.BattleChipsAtlassing>("BattleChips", Converged);
            // The two BattleChipsAtlassing types share a name in different namespaces, which is
            // why both are written in full. Only the one above registers itself.
            SceneBuilder.Add<BattleConfigProvider>("BattleConfig", Convergence);
            SceneBuilder.Add<Prividex.Code.Modules.Battle.Battlefield.Atlassing.BattleChipsAtlassing>("BattleChipSets", Convergence);
            // The flags are spread out so the atlas reference and its sprite list can follow them
            // in the same call.
            SceneBuilder.Add<BattleAddressablesProvider>("BattleAddressables", Converged[0], Converged[1],
                ("atlasAssetReference", new AssetReference("battle")),
                ("spritesAssetReferences", new List<AssetReferenceAtlasedSprite> { Sprite("battle", "frame") }));
            // This and the prototypes provider both register themselves, like the chips and
            // addressables above.
            SceneBuilder.Add<BattleAbilityEffectsDataProvider>("BattleEffects", Converged);
            SceneBuilder.Add<BattleAbilitiesPrototypeDataProvider>("AbilitiesPrototypes", Converged);

            // The battlefield and what acts on it.
            var human = Battlefield("SmallHumanBattlefield");
            var dwarf = Battlefield("SmallDwarfBattlefield");
            var large = Battlefield("LargeBattlefield");
            var field = new GameObject("Battlefield");
            // The object is kept inactive until every prefab and the chat actions are set on the
            // controller, so its Awake runs with all fields filled.
            field.SetActive(false);
            field.AddComponent<QueueProcessor>();
            var battlefield = field.AddComponent<BattlefieldController>();
            foreach (var (name, value) in new (string, object)[] { Converged[0], Converged[1], ("smallHumanBattlefieldPrefab", human.gameObject),
                         ("smallDwarfBattlefieldPrefab", dwarf.gameObject), ("largeBattlefieldPrefab", large.gameObject), ("chatJsActions", chatJsActions) })
                SceneBuilder.Set(battlefield, name, value);
            field.SetActive(true);
            SceneBuilder.Add<BattleChipsInteractionsController>("ChipsInteractions", Converged);
            SceneBuilder.Add<AbilitiesController>("Abilities", Converged);
            SceneBuilder.Add<AllBuffsController>("Buffs", Converged);
            SceneBuilder.Add<BattleNotificationsController>("Notifications", Converged);
            // The hint is built as bindings first. The view and the controller are then added onto
            // that same object.
            var hint = ViewBuilder.Build<BattleAbilityAndBuffHintBindings>("AbilityHint", null);
            ViewBuilder.Add<BattleAbilityAndBuffHintView>(hint);
            ViewBuilder.Add<BattleAbilityAndBuffHintController>(hint, Converged);
            // The ability effects run on their own QueueProcessor, separate from the
            // battlefield's, the floats' and the log's queues.
            var effects = new GameObject("AbilitiesEffects").AddComponent<QueueProcessor>();
            SceneBuilder.Add<BattleAbilitiesEffectsCompound>("AbilitiesEffects", Converged[0], Converged[1], ("queue", effects));
            var floatPrefab = ViewBuilder.Prefab<BattleFloat>("Float");
            // A CanvasGroup is added to the float prefab, so each float cloned from it carries
            // one.
            floatPrefab.gameObject.AddComponent<CanvasGroup>();
            // The floats and the log each get a queue on a new object of their own.
            SceneBuilder.Add<BattleFloatsController>("Floats", Convergence, ("queue", new GameObject("FloatsQueue").AddComponent<QueueProcessor>()),
                ("floatPrefab", floatPrefab));
            SceneBuilder.Add<BattleLogController>("BattleLog", Convergence, ("queue", new GameObject("BattleLogQueue").AddComponent<QueueProcessor>()));
            SceneBuilder.Add<BattleLogModel>("BattleLogModel", Converged);

            // The windows: waiting for the battle, Battle Chaos, the tutorial.
            var waiting = ViewBuilder.Prefab<TextMeshProUGUI>("BattleWaiting");
            // This text is the waiting window's only content.
            waiting.text = "Waiting for the battle...";
            // ClansScene.Window registers the view under its Uis key on the regular layer.
            ClansScene.Window(waiting, Uis.BattleWaiting, UiLayers.Regular);
            SceneBuilder.Add<BattleChaosLaunchController>("BattleChaos", Convergence);
            // The window is fully opaque while interactable and drawn at half alpha (0.5) while
            // not.
            var chaos = ViewBuilder.Prefab<BattleChaosInstance>("BattleChaos", Convergence, ("canvasGroupInteractableAlpha", 1f),
                ("canvasGroupNonInteractableAlpha", 0.5f));
            // Unlike the waiting and tutorial windows, this one is registered as persistent.
            ClansScene.Window(chaos, Uis.BattleChaos, UiLayers.Regular, persistent: true);
            // Its close button leaves the building (the window answers the close call).
            SceneBuilder.Set(chaos.GetComponent<AbstractUiConfig>(), "customCloseLogic", true);
            // The close button is a new child placed inside the window's own transform, with false
            // keeping its local layout.
            var close = new GameObject("closeButton");
            close.transform.SetParent(chaos.transform, false);
            ViewBuilder.CloseButton(close.transform);
            SceneBuilder.Add<BattleTutorialLaunchController>("BattleTutorial", Convergence);
            // Both art objects are plain placeholders, given to the tutorial as its human and
            // dwarf lists.
            var humanArt = new GameObject("humanArt");
            var dwarfArt = new GameObject("dwarfArt");
            var tutorial = ViewBuilder.Prefab<BattleTutorialWindowCompound>("BattleTutorial", Convergence,
                ("humanThings", new List<GameObject> { humanArt }), ("dwarfThings", new List<GameObject> { dwarfArt }),
                ("smallHumanBattlefieldPrefab", human.gameObject), ("smallDwarfBattlefieldPrefab", dwarf.gameObject));
            // They are parented under the tutorial's uiRoot only after the prefab is built,
            // because that root exists only then.
            foreach (var art in new[] { humanArt, dwarfArt }) art.transform.SetParent(SceneBuilder.Get<GameObject>(tutorial, "uiRoot").transform, false);
            ClansScene.Window(tutorial, Uis.BattleTutorial, UiLayers.Regular);
        }

        /// <summary>
        /// Builds an addressable reference to one sprite inside an atlas. For example,
        /// Sprite("battle", "frame") points at the atlas address "battle" with SubObjectName
        /// "frame".
        /// </summary>
        private static AssetReferenceAtlasedSprite Sprite(string atlas, string name)
        {
            var sprite = new AssetReferenceAtlasedSprite(atlas);
            sprite.SubObjectName = name;
            return sprite;
        }

        /// <summary>
        /// A battlefield prefab: the board, the participants with their bars, abilities and consumables, buffs,
        /// notifications, floats and the ability effects' layers, each a view on the battlefield's object.
        /// </summary>
        internal static BattlefieldView Battlefield(string name)
        {
            // Here registerInConvergence is false, so the prefab's parts get the registry but do
            // not register themselves when cloned.
            var registry = Boot.Registry;
            (string, object)[] Converged = { ("convergenceScriptableObject", registry), ("registerInConvergence", false) };

            // This floating text prefab is built once and shared by every participant view of this
            // battlefield.
            var healthChange = ViewBuilder.Prefab<FloatingHealthChangeText>("HealthChange", Converged);
            healthChange.gameObject.AddComponent<RectTransform>();
            // The bar prefab is finished through Participant, which swaps in the shared health
            // text. AllBattleParticipantsView gets it below as the prefab for participant bars.
            var bar = Participant<BasicOneBattleParticipantView>(ViewBuilder.Prefab<BasicOneBattleParticipantView>("ParticipantBar", Converged), healthChange);
            var ability = ViewBuilder.Prefab<OneAbilityView>("Ability");
            var consumable = ViewBuilder.Prefab<OneAbilityView>("Consumable");
            var buff = ViewBuilder.Prefab<OneBuffView>("Buff");
            // Abilities, consumables and buffs each get a hint invoker, so hovering any of them
            // can show the shared ability and buff hint.
            foreach (var holder in new Component[] { ability, consumable, buff })
                ViewBuilder.Add<BattleAbilityAndBuffHintInvoker>(holder, Converged);
            var notification = ViewBuilder.Prefab<OneBattleNotificationView>("Notification");
            notification.gameObject.AddComponent<CanvasGroup>();
            // At 30 nominal fps, a one-frame effect lasts 1 second. Its fade-in and fade-out each
            // take 0.25 of that time, so 0.25 s each, leaving 0.5 s fully shown.
            var capsule = ViewBuilder.Prefab<BattleAbilityEffectCapsule>("Effect", ("nominalFps", 30), ("oneFrameModeDurationSeconds", 1f),
                ("oneFrameModeFadeInDurationPart", 0.25f), ("oneFrameModeFadeOutDurationPart", 0.25f));
            // The sequence player is added to the capsule's own object and draws into the
            // capsule's RawImage, with that image's UI transform as its container.
            var sequence = SceneBuilder.Get<GameObject>(capsule, "pvrSequenceGameObject");
            var player = sequence.AddComponent<PvrImageSequence>();
            var image = SceneBuilder.Get<RawImage>(capsule, "image");
            SceneBuilder.Set(player, "image", image);
            SceneBuilder.Set(player, "containerTransform", ViewBuilder.Ui(image.gameObject));

            // The battlefield view takes the registry under the field name "convergence", not
            // "convergenceScriptableObject".
            var view = ViewBuilder.Prefab<BattlefieldView>(name, ("convergence", registry));
            // The two fore views already exist inside the participants view and get the same
            // treatment as the bar prefab, including the shared health text.
            var participants = ViewBuilder.Add<AllBattleParticipantsView>(view, ("participantBarPrefab", bar.gameObject));
            foreach (var fore in new[] { "leftForeView", "rightForeView" })
                Participant(SceneBuilder.Get<ExtendedOneBattleParticipantView>(participants, fore), healthChange);
            // The ability, consumable, buff and notification prefabs are passed as GameObjects.
            // The effect capsule is passed as the component itself.
            ViewBuilder.Add<AbilitiesView>(view, ("abilityPrefab", ability.gameObject), ("consumablePrefab", consumable.gameObject));
            ViewBuilder.Add<AllBuffsView>(view, ("buffPrefab", buff.gameObject));
            ViewBuilder.Add<BattleNotificationsView>(view, ("notificationPrefab", notification.gameObject));
            ViewBuilder.Add<BattleFloatsBindings>(view);
            ViewBuilder.Add<BattleAbilitiesEffectsBindings>(view, ("effectCapsulePrefab", capsule));
            return view;
        }

        /// <summary>A participant's view: its texts' formats as the prefab holds them, its floating health text.</summary>
        private static T Participant<T>(T view, FloatingHealthChangeText healthChange) where T : BasicOneBattleParticipantView
        {
            // The registry is set directly, because the view's own instances are not built with
            // the Converged values.
            SceneBuilder.Set(view, "convergenceScriptableObject", Boot.Registry);
            SceneBuilder.Get<TextMeshProUGUI>(view, "nicknameField").text = "%nick%";
            SceneBuilder.Get<TextMeshProUGUI>(view, "levelField").text = "%level%";
            // The floating text built with the view is destroyed and replaced by the shared
            // prefab. DestroyImmediate removes it at once, before the field is overwritten.
            Object.DestroyImmediate(SceneBuilder.Get<FloatingHealthChangeText>(view, "floatingHealthChangeText").gameObject);
            SceneBuilder.Set(view, "floatingHealthChangeText", healthChange);
            // The restraint object for the floating text needs a RectTransform, like the other UI
            // parts.
            SceneBuilder.Get<GameObject>(view, "floatingTextRestrain").AddComponent<RectTransform>();
            var botInfo = SceneBuilder.Get<GameObject>(view, "botInfoButtonGameObject");
            // The bot info object gets a Button and the open-URL workaround on the same object.
            botInfo.AddComponent<Button>();
            botInfo.AddComponent<OpenUrlButtonWorkaround>();
            // Only the extended (fore) views have the health orb and the three mana hinter
            // objects, so the simple hint invokers are added only for them.
            if (view is ExtendedOneBattleParticipantView)
                foreach (var hinter in new[] { "healthOrbHinterGameObject", "redManaHinterGameObject", "blueManaHinterGameObject", "greenManaHinterGameObject" })
                    SceneBuilder.Get<GameObject>(view, hinter).AddComponent<SimpleHintInvoker>();
            return view;
        }
    }
}

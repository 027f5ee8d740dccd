/*
 * Builds the services scene: the shared service objects first, then the UI side. On the UI side
 * the dialogs' prefabs are made first and then handed to the UI manager and to the controllers
 * that show them. Build assigns UiPrefabs as the manager's prefab list, and Window appends further
 * window prefabs to that list, so Window can only run once Build has run. The registry travels in
 * two shapes: a single convergence pair for most services, and the Converged pair of pairs for
 * objects that also get registerInConvergence set to true.
 */
using System.Collections.Generic;
using Prividex.Code.Modules.BugReporterProxy;
using Prividex.Code.Modules.Guid;
using Prividex.Code.Modules.Inactivity;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.Localization.LocalizationProvider;
using Prividex.Code.Modules.Localization.LocalizationService;
using Prividex.Code.Modules.QuitController;
using Prividex.Code.Modules.Restart;
using Prividex.Code.Modules.Settings;
using Prividex.Code.Modules.TexturesFactory;
using Prividex.Code.Modules.Tweener;
using Prividex.Code.Modules.UI.ComingSoon;
using Prividex.Code.Modules.UI.ErrorDisplay;
using Prividex.Code.Modules.UI.GlobalPreloader;
using Prividex.Code.Modules.UI.Management;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.MessageDisplay;
using Prividex.Code.Modules.UI.UiBlockerOnAsync;
using Prividex.Code.Modules.UI.YesNoWindow;
using Prividex.Code.Modules.XmlLoader;
using Prividex.Code.Modules.OpenUrlWorkaround;
using UnityEngine;
using VelroLix.BugReports;

namespace Start.Scenes
{
    /// <summary>
    /// The "Services" scene (one of SystemController's mandatory scenes): the shared services and the
    /// UI manager with its dialogs, their serialized fields set as the scene and prefabs set them.
    /// </summary>
    internal static class ServicesScene
    {
        /// <summary>The UI manager's window prefabs (its UiPrefabsList); the scenes built after this one add theirs.</summary>
        public static List<GameObject> UiPrefabs { get; private set; }

        /// <summary>A window prefab in the UI manager's list, opened on the regular layer.</summary>
        public static T Window<T>(string name, Uis ui, params (string field, object value)[] fields) where T : Component
        {
            // Builds the prefab with the caller's field pairs and passes it to ViewBuilder.Ui. It
            // then adds a ViewUiConfig that carries the window's ui id on the regular layer.
            var window = ViewBuilder.Prefab<T>(name, fields);
            ViewBuilder.Ui(window.gameObject);
            var config = window.gameObject.AddComponent<ViewUiConfig>();
            SceneBuilder.Set(config, "ui", ui);
            SceneBuilder.Set(config, "layer", UiLayers.Regular);
            // UiPrefabs is null until Build assigns it, so calling Window before Build throws a
            // NullReferenceException here.
            UiPrefabs.Add(window.gameObject);
            return window;
        }

        public static void Build()
        {
            // Read once, so every service and UI object below gets the same registry reference.
            var registry = Boot.Registry;
            (string, object) Convergence = ("convergence", registry);
            (string, object)[] Converged = { ("convergenceScriptableObject", registry), ("registerInConvergence", true) };

            SceneBuilder.Add<HttpLoader>("HttpLoader", Convergence);
            SceneBuilder.Add<XmlLoader>("XmlLoader", Convergence);
            SceneBuilder.Add<XmlDataProvider>("XmlDataProvider", Convergence);
            SceneBuilder.Add<SettingsBackend>("Settings", Convergence);
            SceneBuilder.Add<InternalLocalizationProvider>("InternalLocalization", Convergence);
            SceneBuilder.Add<RawLocalizationDataProvider>("Localization", Convergence);
            SceneBuilder.Add<LocalizationService>("LocalizationService", Convergence);
            SceneBuilder.Add<TweenerProxy>("Tweener", Convergence);
            SceneBuilder.Add<GuidProvider>("Guid", Convergence);
            SceneBuilder.Add<WebCache>("WebCache", Convergence);
            SceneBuilder.Add<TexturesProvider>("TexturesProvider", Convergence);
            SceneBuilder.Add<TexturesFactory>("TexturesFactory", Convergence);
            // Quit and Restart are added without field pairs. Inactivity gets the main registry
            // and the locations registry under two separate field names.
            SceneBuilder.Add<QuitController>("Quit");
            SceneBuilder.Add<RestartController>("Restart");
            SceneBuilder.Add<InactivityController>("Inactivity", ("mainConvergence", registry), ("locationsConvergence", Boot.LocationsRegistry));
            // The bug reporter spells out the Converged pairs inline and also takes the silent bug
            // reports from Boot.
            SceneBuilder.Add<BugReporterProxy>("BugReporter", ("convergenceScriptableObject", registry), ("registerInConvergence", true),
                ("bugReports", Boot.SilentBugReports));

            // The UI: the manager with its layers, the shade and window prefabs, the dialogs' controllers.
            var shade = ViewBuilder.Prefab<UiShade>("Shade", Converged);
            // The regular and error message prefabs share the MessageDisplay ui id. The error one
            // is passed only to the message controller below and is left out of the manager's
            // list.
            var message = MessagePrefab("MessageDisplay", Uis.MessageDisplay);
            var errorMessage = MessagePrefab("ErrorMessageDisplay", Uis.MessageDisplay);
            var tutorialMessage = MessagePrefab("BattleTutorialMessageDisplay", Uis.BattleTutorialMessageDisplay);
            var yesNo = ViewBuilder.Prefab<YesNoWindowBindings>("YesNoWindow", ("ui", Uis.YesNoWindow), ("layer", UiLayers.Overlay));
            // Only the Yes button of the yes/no window gets the OpenUrlButtonWorkaround component.
            yesNo.YesButton.gameObject.AddComponent<OpenUrlButtonWorkaround>();
            var error = ViewBuilder.Prefab<ErrorDisplayBindings>("ErrorDisplay");
            // The error display's ViewUiConfig is added by hand, unlike the message prefabs, whose
            // ui and layer go straight to the prefab builder. The next line fetches the same
            // component back to set the overlay layer.
            SceneBuilder.Set(error.gameObject.AddComponent<ViewUiConfig>(), "ui", Uis.ErrorDisplay);
            SceneBuilder.Set(error.GetComponent<ViewUiConfig>(), "layer", UiLayers.Overlay);
            error.gameObject.AddComponent<ErrorDisplayCloseHandler>();
            ViewBuilder.CloseButton(error.ButtonLabel);
            // UiPrefabs is assigned and handed to the asset in one expression. It starts with four
            // prefabs: the message, tutorial message, yes/no window and error display.
            var prefabsList = SceneBuilder.Asset<UiPrefabsList>(("list", UiPrefabs = new List<GameObject>
                { message.gameObject, tutorialMessage.gameObject, yesNo.gameObject, error.gameObject }));

            // The manager is built only after its prefab list and shade exist, because both are
            // passed in as field values.
            ViewBuilder.Build<UiManager>("UI", null, ("convergenceScriptableObject", registry), ("registerInConvergence", true),
                ("uiPrefabsList", prefabsList), ("shadePrefab", shade));
            ViewBuilder.Build<MessageDisplayController>("MessageDisplay", null,
                ("regularUiPrefab", message), ("errorUiPrefab", errorMessage), ("battleTutorialUiPrefab", tutorialMessage));
            ViewBuilder.Build<ErrorDisplayController>("ErrorDisplay", null, Converged);
            ViewBuilder.Build<YesNoWindowController>("YesNoWindow", null, ("prefab", yesNo));
            // Converged is split into its two elements because this params argument list also
            // carries the text pair.
            ViewBuilder.Build<ComingSoonManager>("ComingSoon", null, Converged[0], Converged[1], ("text", "Coming soon!"));

            // The blocker is built before the preloader so that its game object can be passed in.
            var blocker = ViewBuilder.Build<FadedUiBlockerOnAsyncOperations>("UiBlocker", null);
            ViewBuilder.Build<GlobalPreloader>("GlobalPreloader", null, Convergence, ("uiBlockerGameObject", blocker.gameObject));
        }

        private static MessageDisplayBindings MessagePrefab(string name, Uis ui)
        {
            var prefab = ViewBuilder.Prefab<MessageDisplayBindings>(name, ("ui", ui), ("layer", UiLayers.Overlay));
            ViewBuilder.CloseButton(prefab.ButtonLabel);
            return prefab;
        }
    }
}

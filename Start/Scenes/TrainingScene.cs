using System.Collections.Generic;
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.Migration;
using Prividex.Code.Modules.UI.Training;
using TMPro;
using UnityEngine;
using VelroLix.Chat.Interfaces;

namespace Start.Scenes
{
    /// <summary>
    /// The newcomer's windows: the migration offer (its launcher opens it once all is ready when the top data carry a
    /// migration link) and the training window with its video, which its launcher opens in the training state, in their
    /// plainest form.
    /// </summary>
    internal static class TrainingScene
    {
        public static void Build()
        {
            (string, object)[] Converged = { ("convergenceScriptableObject", Boot.Registry), ("registerInConvergence", true) };
            SceneBuilder.Add<MigrationLaunchController>("Migration", Converged);
            var migration = ViewBuilder.Prefab<MigrationInstance>("Migration", Converged[0]);
            SceneBuilder.Get<TMP_InputField>(migration, "loginInput").contentType = TMP_InputField.ContentType.EmailAddress;
            SceneBuilder.Get<TMP_InputField>(migration, "passwordInput").contentType = TMP_InputField.ContentType.Password;
            // Opened once all is ready, before the first game state comes: it stays through it.
            ClansScene.Window(migration, Uis.Migration, UiLayers.Regular, false);

            var video = ViewBuilder.Prefab<SimpleAutonomousVideoPlayer>("player", ("streamingAssetPath", "training.mp4"));
            var human = new GameObject("humanArt");
            var dwarf = new GameObject("dwarfArt");
            var training = ViewBuilder.Prefab<TrainingWindowCompound>("Training", Converged[0], ("player", video),
                ("humanThings", new List<GameObject> { human }), ("dwarfThings", new List<GameObject> { dwarf }));
            foreach (var part in new[] { video.gameObject, human, dwarf }) part.transform.SetParent(training.transform, false);
            ClansScene.Window(training, Uis.TrainingWindow, UiLayers.Regular, persistent: true);
            var jsActions = new JsActionReactiveValueSubscriberInterfaceInterfaceContainer();
            SceneBuilder.Set(jsActions, "_object", Boot.ChatValues.JsActions);
            SceneBuilder.Add<TrainingLaunchController>("Training", Converged[0], ("chatJsActions", jsActions));
        }
    }
}

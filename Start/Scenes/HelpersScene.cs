/*
 * Builds the shared helper components once, each wired to Boot.Registry through the field name its
 * own component declares, and some asked to register themselves in it. The cursor fields get blank
 * named textures. The two managed video players are built as inactive prefabs under one holder and
 * then handed to the factory, which registers in the registry along with the queue, so the players
 * must exist before the factory is added.
 */
using com.rensavik.Unity.Pool;
using Prividex.Code.Modules.FrameRate;
using Prividex.Code.Modules.ManagedVideoPlayerSystem;
using Prividex.Code.Modules.MobileButtonsHandling;
using Prividex.Code.Modules.MouseCursor;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using FullScreenController = Prividex.Code.Modules.FullScreenController.FullScreenController;
using OpenUrlChatActionHandler = Prividex.Code.Modules.OpenUrlChatActionHandler.OpenUrlChatActionHandler;

namespace Start.Scenes
{
    /// <summary>
    /// The scene of the shared helpers: object pool, frame rate, full screen, mouse cursor, back button,
    /// the OpenUrl chat command and the managed video players.
    /// </summary>
    internal static class HelpersScene
    {
        public static void Build()
        {
            var registry = Boot.Registry;
            // The field names differ by component (convergenceScriptableObject here, convergence
            // on others), so each pair must carry the exact name its component declares.
            SceneBuilder.Add<PrefabPool>("Pool", ("convergenceScriptableObject", registry), ("registerInConvergence", true));
            SceneBuilder.Add<FrameRateController>("FrameRate", ("convergence", registry));
            SceneBuilder.Add<FullScreenController>("FullScreen", ("convergence", registry));
            SceneBuilder.Add<BackButtonController>("BackButton", ("convergenceScriptableObject", registry));
            SceneBuilder.Add<OpenUrlChatActionHandler>("OpenUrlChatActionHandler", ("convergence", registry));
            // Each cursor field gets its own blank 32 by 32 texture, told apart only by its name.
            SceneBuilder.Add<MouseCursorController>("MouseCursor", ("convergence", registry),
                ("targetingCursorTexture", Cursor("targeting")), ("pointerCursorTexture", Cursor("pointer")),
                ("textBlackCursorTexture", Cursor("textBlack")), ("textWhiteCursorTexture", Cursor("textWhite")),
                ("resizeHorizontalTexture", Cursor("resizeHorizontal")), ("resizeVerticalTexture", Cursor("resizeVertical")),
                ("resizeDiagonalNWSETexture", Cursor("resizeNWSE")), ("resizeDiagonalSWNETexture", Cursor("resizeSWNE")));

            // Prefabs wait under an inactive holder, as assets do: they are cloned, not woken.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var manual = SceneBuilder.Add<ManagedManualVideoPlayer>("ManagedManualVideoPlayer", prefabs.transform, ("convergenceScriptableObject", registry));
            // The manual player's VideoPlayer sits on its own object, while the autonomous
            // player's VideoPlayer and RawImage are found as named children and set into its
            // fields.
            manual.gameObject.AddComponent<VideoPlayer>();
            var autonomous = SceneBuilder.Add<ManagedAutonomousVideoPlayer>("ManagedAutonomousVideoPlayer", prefabs.transform, ("convergenceScriptableObject", registry));
            SceneBuilder.Set(autonomous, "videoPlayer", ViewBuilder.Child<VideoPlayer>(autonomous, "VideoPlayer"));
            SceneBuilder.Set(autonomous, "targetImage", ViewBuilder.Child<RawImage>(autonomous, "TargetImage"));
            SceneBuilder.Add<ManagedVideoPlayerQueue>("VideoPlayerQueue", ("convergenceScriptableObject", registry), ("registerInConvergence", true));
            // The factory takes the two inactive players as its prefabs, which is why they are
            // built first.
            SceneBuilder.Add<ManagedVideoPlayerFactory>("VideoPlayerFactory", ("convergenceScriptableObject", registry), ("registerInConvergence", true),
                ("managedManualVideoPlayerPrefab", manual), ("managedAutonomousVideoPlayerPrefab", autonomous));
        }

        /// <summary>
        /// A new blank texture per call, so no two cursor fields share one.
        /// </summary>
        private static Texture2D Cursor(string name) => new Texture2D(32, 32) { name = name };
    }
}

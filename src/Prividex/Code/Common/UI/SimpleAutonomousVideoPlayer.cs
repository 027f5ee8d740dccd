using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using System.IO;

namespace Prividex.Code.Common.UI
{
    /// <summary>
    /// One minimal class to play a video from a streaming assets folder to any provided UI RawImage based target. Intented to have 1:1 texture size scaling.
    /// </summary>
    [System.Obsolete("This class is obsolete and shall be deprecated. Use managed video player solutions like IManagedVideoPlayerFactory.ProduceAutonomousVideoPlayer.", false)]
    public class SimpleAutonomousVideoPlayer : MonoBehaviour
    {
        /// <summary>
        /// Rect transform from the target to resize to the texture.
        /// </summary>
        [SerializeField]
        private RectTransform rectTransform;

        /// <summary>
        /// Image to set the final texture on.
        /// </summary>
        [SerializeField]
        private RawImage targetImage;

        /// <summary>
        /// Supposedly relative path (including filename and extensions) in the streaming assets folder to find the video file at.
        /// </summary>
        [SerializeField]
        private string streamingAssetPath;

        /// <summary>
        /// Whether to loop the video.
        /// </summary>
        [SerializeField]
        private bool looping;

        /// <summary>
        /// The video player attached to this game object.
        /// </summary>
        private VideoPlayer player;

        /// <summary>
        /// Callback to be invoked when the video source loop point is reached.
        /// </summary>
        public event VideoPlayer.EventHandler OnLoopPointReach;

        /// <summary>
        /// Callback to be invoked when the video source receives a fatal error.
        /// </summary>
        public event VideoPlayer.ErrorEventHandler OnError;

        /// <summary>
        /// Callback to be invoked when the video source is ready to play and has been set up appropriately.
        /// </summary>
        public event System.Action OnPrepared;

        /// <summary>
        /// Initializes the player to play.
        /// </summary>
        private void OnEnable()
        {
            StartCoroutine(Play());
        }

        /// <summary>
        /// Plays the video.
        /// </summary>
        /// <returns>Coroutine information</returns>
        private System.Collections.IEnumerator Play()
        {
            // Should never happen, just in case.
            if (player != null)
            {
                // Destroy only takes effect at the end of the frame.
                Destroy(player);
            }

            // Clear texture.
            targetImage.color = Color.clear;

            // Add new player to game object.
            player = gameObject.AddComponent<VideoPlayer>();

            // Set up event handling.
            player.loopPointReached += (VideoPlayer source) => {OnLoopPointReach?.Invoke(source);};
            player.errorReceived += (VideoPlayer source, string message) => {OnError?.Invoke(source, message);};

            // Set player configuration.
            player.source = VideoSource.Url;
            player.renderMode = VideoRenderMode.RenderTexture;
            // Read only when the player is built, so later changes apply after re-enabling.
            player.isLooping = looping;
            // Path.Combine returns streamingAssetPath alone if it is an absolute path.
            player.url = Path.Combine(Application.streamingAssetsPath, streamingAssetPath);

            // Loading.
            player.Prepare();
            // Polls once per frame. If the video never becomes prepared, this wait ends only when
            // OnDisable stops the coroutine, and OnPrepared is not raised.
            while (!player.isPrepared)
            {
                yield return null;
            }
            
            // Invoke preprared event.
            OnPrepared?.Invoke();

            // Propagate size to parent to show full video.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, player.width);
            // Width and height are only valid once prepared. A 1920x1080 video sizes the rect to
            // 1920 by 1080 units, the 1:1 scale the class aims for.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, player.height);

            // Generate texture.
            RenderTexture texture = new RenderTexture((int)player.width, (int)player.height, 0);

            // Set texture ready.
            player.targetTexture = texture;

            // Start playing the video.
            player.Play();

            // Apply texture.
            targetImage.texture = player.texture;
            // The image stays clear from the start of Play until here, so nothing shows while
            // preparing. White leaves the video colours untinted.
            targetImage.color = Color.white;
        }

        /// <summary>
        /// Stops the video and cleans up the player.
        /// </summary>
        private void OnDisable()
        {
            // Stopping the coroutine first keeps a pending preparation from using the destroyed
            // player. The next enable builds a new player and restarts the video.
            StopAllCoroutines();
            if(player != null)
            {
                if (player.targetTexture != null)
                {
                    player.targetTexture.Release();
                    Destroy(player.targetTexture);
                }
                Destroy(player);
                player = null;
            }
        }
    }
}

/*
 * Limits how many VideoPlayers prepare at once. Players are enqueued through Prepare, and one
 * coroutine at a time takes a batch of up to three. The batch stays open until each player in it
 * is prepared, has an error, is destroyed or is inactive in the hierarchy. Then the next batch
 * starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using UnityEngine;
using UnityEngine.Video;

namespace Prividex.Code.Modules.ManagedVideoPlayerSystem
{
    /// <summary>
    /// The narrow view of a player that the queue needs to prepare and watch it.
    /// </summary>
    internal interface IInternalManagedVideoPlayer
    {
        GameObject GameObject { get; }
        bool IsDestroyed { get; }
        bool IsPrepared { get; }
        VideoPlayer VideoPlayerItself { get; }
        string ErrorMessage { get; }
    }

    internal class ManagedVideoPlayerQueue : ConvergedMonoBehaviour
    {
        private const int PREPARED_SIMULTANEOUSLY_VIDEOS_ALLOWED = 3;

        private Queue<IInternalManagedVideoPlayer> queue;

        /// <summary>
        /// True while a batch coroutine runs, so only one runs at a time.
        /// </summary>
        private bool isInProcess;

        protected override void Awake()
        {
            base.Awake();
            queue = new Queue<IInternalManagedVideoPlayer>();
        }

        internal void Prepare(IInternalManagedVideoPlayer managedVideoPlayer)
        {
            // Only players still waiting are checked; one already taken into the current batch can
            // be enqueued again.
            if (queue.Contains(managedVideoPlayer))
            {
                return;
            }

            if (managedVideoPlayer.IsPrepared)
            {
                Debug.LogError(
                    "VideoPlayer is already prepared. This is not fatal, but be careful of what you are doing though you're really are doing something wrong.");
                return;
            }

            queue.Enqueue(managedVideoPlayer);
            ProcessQueue();
        }

        private void ProcessQueue()
        {
            if (isInProcess)
            {
                return;
            }

            if (queue.Any())
            {
                StartCoroutine(PrepareFromQueue());
            }
        }

        private IEnumerator PrepareFromQueue()
        {
            isInProcess = true;
            var playersList = new List<IInternalManagedVideoPlayer>();
            // The bound is fixed before the loop: with 5 waiting, 3 are dequeued and 2 stay. A
            // destroyed player still uses a slot, so that batch prepares only 2.
            for (int i = 0, l = Math.Min(queue.Count, PREPARED_SIMULTANEOUSLY_VIDEOS_ALLOWED); i < l; i++)
            {
                var player = queue.Dequeue();
                if (player.IsDestroyed)
                {
                    continue;
                }
                player.VideoPlayerItself.Prepare();
                playersList.Add(player);
            }

            // IsDestroyed is checked first, so GameObject is read only for live players. An
            // inactive player stops holding the batch open, even while unprepared.
            while (playersList.Exists(player =>
                !player.IsDestroyed && !player.IsPrepared && player.ErrorMessage == null &&
                player.GameObject.activeInHierarchy))
            {
                yield return null;
            }

            isInProcess = false;
            // Starts the next batch, including players enqueued while this one was running.
            ProcessQueue();
        }
    }
}

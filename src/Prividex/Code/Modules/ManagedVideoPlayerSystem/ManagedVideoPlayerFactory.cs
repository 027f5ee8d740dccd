/*
 * Creates both kinds of managed video player from serialized prefabs, parenting each under the
 * given container. Run is called before the player is returned, so callers receive a player
 * already wired to the queue. The autonomous player also receives its URL and looping flag at that
 * point.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem;
using UnityEngine;

namespace Prividex.Code.Modules.ManagedVideoPlayerSystem
{
    internal class ManagedVideoPlayerFactory : ConvergedMonoBehaviour, IManagedVideoPlayerFactory
    {
        [SerializeField]
        private ManagedManualVideoPlayer managedManualVideoPlayerPrefab;

        [SerializeField]
        private ManagedAutonomousVideoPlayer managedAutonomousVideoPlayerPrefab;

        public IManagedManualVideoPlayer ProduceManualVideoPlayer(GameObject container)
        {
            // Awake and OnEnable of the copy run inside Instantiate, before Run.
            var produced = Instantiate(managedManualVideoPlayerPrefab, container.transform);
            produced.Run();
            return produced;
        }

        public IManagedAutonomousVideoPlayer ProduceAutonomousVideoPlayer(GameObject container, string url,
                bool looping)
        {
            var produced = Instantiate(managedAutonomousVideoPlayerPrefab, container.transform);
            produced.Run(url,looping);
            return produced;
        }
    }
}

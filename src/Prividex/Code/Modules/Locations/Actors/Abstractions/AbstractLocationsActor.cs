/*
 * Declares an abstract MonoBehaviour base for locations actors. Setup arrives in one RunData
 * bundle through Run, and the other abstract calls drive movement, animation overrides, pivot
 * offsets, the current-player indicator and the shadow.
 */
using Prividex.Code.Modules.Locations.ActorsMetadataProvider.Abstractions;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData;
using Prividex.Code.Modules.Prototypes.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Actors.Abstractions
{
    public abstract class AbstractLocationsActor : MonoBehaviour
    {
        /// <summary>
        /// RunData is a struct, so Run gets a copy, and changes an implementation makes to that
        /// copy do not reach the caller.
        /// </summary>
        public struct RunData
        {
            public ActorMetadata Metadata { get; set; }
            public SortingLayer SortingLayer { get; set; }
            public ClientData ClientData { get; set; }
            public Vector2Int GlobalCell { get; set; }
            public string StaticsHostUrl { get; set; }

            public Grid Grid { get; set; }
            public IPrototypesDataProvider Prototypes { get; set; }
            public ITweener Tweener { get; set; }
            public bool IsCurrentPlayer { get; set; }
            public int CurrentPlayerLevel { get; set; }
            public int DelayFactor { get; set; }
            public float MovementTime { get; set; }
        }

        public abstract void Run(RunData runData, string cacheBreaker);
        public abstract void AnimationSequenceOverride(string sequenceName);
        public abstract void UpdatePivotOffsets();
        public abstract void UpdateCurrentPlayerIndicatorPosition();
        /// <summary>
        /// The target is a global grid cell, the same kind of value as RunData.GlobalCell.
        /// </summary>
        public abstract void MoveTo(Vector2Int globalCell);
        public abstract void UpdateShadow();
    }
}

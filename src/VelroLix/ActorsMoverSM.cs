/*
 * Turns map and hero-movement notifications into commands queued on the shared state, without
 * processing them itself.
 */
using UnityEngine;

namespace VelroLix {
    [RequireComponent(typeof(ActorsMoverSMSharedState))]
    public class ActorsMoverSM : LocationStateMachineController {
        /// <summary>
        /// Looked up on each access; RequireComponent keeps the component present.
        /// </summary>
        private  ActorsMoverSMSharedState _sharedState => GetComponent<ActorsMoverSMSharedState>();

        /// <summary>
        /// Arg is a boxed tuple whose shape follows the message: four fields here, two for the hero
        /// movement command.
        /// </summary>
        public void MapUpdate(MapCellStatus cellStatus, MapClientInfoStruct clientInfo, int locationId, Vector2Int localCoordinates) => _sharedState.MapUpdateCommands.Enqueue((ActorMessage.MapUpdate, (cellStatus, clientInfo, locationId, localCoordinates)));
        public void HeroMove(int locationId, Vector2Int localCoordinates) => _sharedState.MapUpdateCommands.Enqueue((ActorMessage.HeroMovementService, (locationId, localCoordinates)));
    }
}

/*
 * Describes the local player's actor info and publishes the newest instance statically. From the
 * global map and the linked actor it derives whether the player is in battle and whether movement
 * is blocked.
 */
using VelroLix.FlashRewrittenClassStructure.locations;
using static FlashSubstitutes.FlashSubstitutes;

namespace VelroLix.FlashRewrittenClassStructure.actors {

    public partial class PlayerActorInfo : ActorInfo {

        public static PlayerActorInfo instance;

        public PlayerActorInfo(int id) {
            instance = this;

            Id = id;
            IsBig = true;

            updateByConfig();
        }

        public bool isPreload = true;

        // null if not inited
        public Actor actorLink;

        public bool waitForMove;
        public bool waitForTeleport;

        /// <summary>
        /// Returns false when the global map has no player cell; otherwise it returns that cell's
        /// own battle flag.
        /// </summary>
        public bool isInBattle {
            get {
                GameGridCell cell = GlobalMap.instance.getPlayerCell();
                if (cell.IsTrue()) {
                    return cell.isInBattle;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns true whenever actorLink is unset, so movement stays blocked until an actor is
        /// linked. Otherwise it returns true if the actor or this info is moving, if the player
        /// cell is in battle, or if isPreload is still set (it starts true).
        /// </summary>
        public bool isMovementBlocked {
            get {
                if (!actorLink.IsTrue()) { return true; }

                return actorLink.isMoving || (isMoving || isInBattle) || isPreload;
            }
        }
    }
}

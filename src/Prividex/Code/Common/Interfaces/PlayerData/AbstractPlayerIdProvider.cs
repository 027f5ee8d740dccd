/*
 * Abstract Unity component whose subclasses return the player id as a long.
 */
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.PlayerData {
    public abstract class AbstractPlayerIdProvider : MonoBehaviour {
        public abstract long GetPlayerId();
    }
}

/*
 * MonoBehaviour base whose subclasses return a player id as a long.
 */
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.PlayerData
{
    public abstract class AbstractPlayerIdProvider : MonoBehaviour
    {
        public abstract long GetPlayerId();
    }
}

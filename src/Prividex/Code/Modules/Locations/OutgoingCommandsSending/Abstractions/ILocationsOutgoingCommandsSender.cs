/*
 * Declares the outgoing commands: a handshake, status and map requests, a no-op, location changes
 * and moves to a cell.
 */
#nullable enable
using UnityEngine;

namespace Prividex.Code.Modules.Locations.OutgoingCommandsSending.Abstractions
{
    public interface ILocationsOutgoingCommandsSender
    {
        void SendHandshake(int userId, uint authId);
        void RequestStatus();
        void SendNoop();
        void RequestLocationMap(int locationId);
        /// <summary>
        /// Unlike SendMove, this carries a location id along with the target cell.
        /// </summary>
        void SendChangeLocation(int locationId, Vector2Int cellInLocation);
        void SendMove(Vector2Int cellInLocation);
    }
}

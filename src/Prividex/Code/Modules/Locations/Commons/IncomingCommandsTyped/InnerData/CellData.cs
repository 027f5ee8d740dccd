/*
 * Holds one cell's reported status, its position inside the location and the clients in it. Clone
 * produces a copy with fresh client objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData
{

    public class CellData
    {
        public LocationsProtocol.CellStatuses Status         { get; set; }
        public Vector2Int                       CellInLocation { get; set; }

        public List<ClientData> Clients { get; } = new List<ClientData>();

        /// <summary>
        /// Makes a deep copy: each client goes through ClientData.Clone, so editing the copy's
        /// clients leaves the source cell untouched. A null argument throws.
        /// </summary>
        public static CellData Clone(CellData cellData)
        {
            var clone = new CellData {Status = cellData.Status, CellInLocation = cellData.CellInLocation};

            var clientsList = clone.Clients;

            foreach (var client in cellData.Clients)
            {
                clientsList.Add(ClientData.Clone(client));
            }

            return clone;
        }
    }

}

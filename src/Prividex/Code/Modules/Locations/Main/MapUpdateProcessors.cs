/*
 * Merges one incoming cell update into the stored cell data, with each helper returning true when
 * it handled the case and false otherwise. Update client entries are changed in place, with
 * Overwrite becoming Add, and then stored by reference. The last two helpers dereference
 * currentCellData, so they need a non-null cell.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData;
using LocationsProtocol = Prividex.Code.Modules.Locations.Commons.LocationsProtocol;

namespace Prividex.Code.Modules.Locations.Main {
    static class MapUpdateProcessors {
        internal static bool ProcessCaseWithoutCurrentCellData(CellData newCellData, CellData currentCellData, List<CellData> currentCellsDatas) {
            // With no stored cell, a fresh one is built, but only Client and Fight cells are
            // appended to currentCellsDatas. Any other status still returns true and stores
            // nothing.
            if(currentCellData == null) {
                currentCellData = new CellData {
                    Status = newCellData.Status,
                    CellInLocation = newCellData.CellInLocation
                };
                switch(newCellData.Status) {
                    case LocationsProtocol.CellStatuses.Client:
                    case LocationsProtocol.CellStatuses.Fight: {
                        foreach(var newClientData in newCellData.Clients) {
                            // A Delete has nothing stored to remove, and an Overwrite becomes an
                            // Add because the new cell starts empty.
                            if(newClientData.Status == LocationsProtocol.ClientStatuses.Delete) continue;
                            if(newClientData.Status == LocationsProtocol.ClientStatuses.Overwrite) newClientData.Status = LocationsProtocol.ClientStatuses.Add;
                            currentCellData.Clients.Add(newClientData);
                        }
                        currentCellsDatas.Add(currentCellData);
                        return true;
                    }
                }
                return true;
            }
            return false;
        }

        internal static bool ProcessCaseWithEmptyNewCellData(CellData newCellData, CellData currentCellData) {
            if(newCellData.Status != LocationsProtocol.CellStatuses.Empty) return false;

            currentCellData.Status = LocationsProtocol.CellStatuses.Empty;
            currentCellData.Clients.Clear();
            return true;
        }
        internal static bool ProcessOverwriteCase(CellData newCellData, CellData currentCellData) {
            // For example, with update clients [A Overwrite, B Add, C Delete], the stored list
            // becomes just [A], marked Add, and B and C are dropped.
            if(!newCellData.Clients.Any(data => data.Status == LocationsProtocol.ClientStatuses.Overwrite)) return false;

            currentCellData.Clients.Clear();
            foreach(var clientData in newCellData.Clients.Where(clientData => clientData.Status == LocationsProtocol.ClientStatuses.Overwrite)) {
                clientData.Status = LocationsProtocol.ClientStatuses.Add;
                currentCellData.Clients.Add(clientData);
            }
            currentCellData.Status = newCellData.Status;

            return true;
        }
    }
}

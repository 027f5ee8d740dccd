/*
 * Callback contract that receives the new current location's id and an integer cell within that
 * location.
 */
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Main.Abstractions
{
    public interface ICurrentLocationChangeResponder
    {
        void RespondToCurrentLocationChange(int newLocationId, Vector2Int cellInLocation);
    }
}

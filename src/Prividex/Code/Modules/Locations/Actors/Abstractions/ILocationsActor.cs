/*
 * Gives an actor's id, plus gameObject and transform, which any Unity Component already supplies.
 */
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Actors.Abstractions
{
    public interface ILocationsActor
    {
        int Id { get; }
        GameObject gameObject { get; }
        Transform transform { get; }
    }
}

/*
 * Declares the lookup that returns the interactable locations object under a 2D world point.
 */
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Objects.Abstractions
{
    public interface IInteractableLocationsObjectUnderPointerResolver
    {
        ILocationsObject GetInteractableLocationsObjectUnderWorldPoint2D(Vector2 worldPoint2D);
    }
}

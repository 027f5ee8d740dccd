/*
 * Declares a contract for refreshing location cache breakers, with outcome callbacks, and for
 * looking up string cache breakers by numeric type id or effect filename.
 */
using System;

namespace Prividex.Code.Modules.CacheBreaking.Abstractions
{
    public interface ICacheBreakersProvider
    {
        /// <summary>
        /// Returns nothing, so the outcome arrives only through the two callbacks.
        /// </summary>
        void UpdateLocationsCacheBreakers(Action doneHandler, Action errorHandler);
        string GetLocationCacheBreaker(int locationId);
        string GetPlayerActorCacheBreaker(int actorTypeId);
        string GetLocobotCacheBreaker(int locobotTypeId);
        string GetLocationsObjectCacheBreaker(int locationsObjectTypeId);
        string GetAbieffectCacheBreaker(string abilityEffectFilename);
    }
}

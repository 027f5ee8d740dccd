namespace Prividex.Code.Modules.CacheBreaking
{
    using System;
    using System.Collections.Generic;
    using com.rensavik.Unity.Convergence.Abstractions;
    using Prividex.Code.Modules.CacheBreaking.Abstractions;
    using UnityEngine;

    /// <summary>
    /// One token for every kind of content, taken when the application starts and taken anew when the
    /// locations' cache breakers are updated, so what was cached before is fetched again.
    /// </summary>
    internal class CacheBreakersProvider : MonoBehaviour, ICacheBreakersProvider
    {
        [SerializeField] private List<AbstractConvergence> convergences;

        private string token;

        private void Awake()
        {
            token = DateTime.UtcNow.Ticks.ToString();
            convergences.ForEach(convergence => convergence.Register(this));
        }

        public void UpdateLocationsCacheBreakers(Action doneHandler, Action errorHandler)
        {
            token = DateTime.UtcNow.Ticks.ToString();
            doneHandler?.Invoke();
        }

        public string GetLocationCacheBreaker(int locationId) => token;
        public string GetPlayerActorCacheBreaker(int actorTypeId) => token;
        public string GetLocobotCacheBreaker(int locobotTypeId) => token;
        public string GetLocationsObjectCacheBreaker(int locationsObjectTypeId) => token;
        public string GetAbieffectCacheBreaker(string abilityEffectFilename) => token;
    }
}

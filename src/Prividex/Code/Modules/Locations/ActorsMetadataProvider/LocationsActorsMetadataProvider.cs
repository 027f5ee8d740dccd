/*
 * Downloads two JSON descriptors from the statics host, one for player actors and one for
 * locobots, and answers metadata lookups from them. ReadyUp waits until the host URL provider is
 * ready, starts the global preloader and sends both requests. Each success handler parses its
 * document and sets its own flag. Only when both flags are set does the preloader end and OnReady
 * fire. A failed request ends the preloader and shows a connection error instead.
 */
using System;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.HttpLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.Locations.ActorsMetadataProvider.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.ActorsMetadataProvider {
    class LocationsActorsMetadataProvider : MonoBehaviour, IMustReadyOnApplicationStart, ILocationsActorsMetadataProvider {
        public event Action OnReady;
        public bool IsReady { get; private set; }

        [SerializeField] private AbstractConvergence mainConvergence;
        [SerializeField] private AbstractConvergence locationsConvergence;

        /// <summary>
        /// The two responses can arrive in either order, so readiness is gated on both flags rather
        /// than on the last callback.
        /// </summary>
        bool areActorsLoaded, areLocobotsLoaded;
        LocationsActorsMetadataRoot playerActorsMetadataRoot;
        LocationsActorsMetadataRoot locobotsMetadataRoot;

        void Awake() {
            mainConvergence.Register(this);
            locationsConvergence.Register(this);
        }

        public void ReadyUp() {
            IStaticsHostUrlProvider staticsHostUrlProvider =
                mainConvergence.Ask<IStaticsHostUrlProvider>();

            // If the URL is already known the requests go out now; otherwise they wait for the
            // provider's OnReady.
            if (staticsHostUrlProvider.IsReady) {
                DoReadyUp();
            } else {
                staticsHostUrlProvider.OnReady += DoReadyUp;
            }

            void DoReadyUp() {
                string staticsHostUrl = staticsHostUrlProvider.GetStaticsHostUrl();
                mainConvergence.Ask<IGlobalPreloader>().LoadBegin();
                mainConvergence.Ask<IHttpLoader>().Get(staticsHostUrl + "files/actors/descriptor.json",
                    HandleSuccessActors, HandleError);
                mainConvergence.Ask<IHttpLoader>().Get(
                    staticsHostUrl + "files/locations/locobots/descriptor.json",
                    HandleSuccessLocobots, HandleError);
            }
        }

        void HandleSuccessActors(string httpResponse) {
            playerActorsMetadataRoot =
                JsonUtility.FromJson<LocationsActorsMetadataRoot>(httpResponse);

            areActorsLoaded = true;
            CheckAndReady();
        }

        void HandleSuccessLocobots(string httpResponse) {
            locobotsMetadataRoot =
                JsonUtility.FromJson<LocationsActorsMetadataRoot>(httpResponse);

            areLocobotsLoaded = true;
            CheckAndReady();
        }

        /// <summary>
        /// Runs once per failed request, so IsReady stays false and OnReady never fires.
        /// </summary>
        void HandleError(string error) {
            mainConvergence.Ask<IGlobalPreloader>().LoadEnd();
            mainConvergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
        }

        void CheckAndReady() {
            if (areActorsLoaded && areLocobotsLoaded) {
                mainConvergence.Ask<IGlobalPreloader>().LoadEnd();
                IsReady = true;
                OnReady?.Invoke();
            }
        }

        /// <summary>
        /// Chooses the locobot or player root by isBot and returns the first entry whose ArticuleId
        /// matches, or null if none does or Actors is null. The root itself is used without a
        /// check, so callers need IsReady first.
        /// </summary>
        public ActorMetadata GetActorMetadata(int articuleId, bool isBot) {
            LocationsActorsMetadataRoot metadataRoot = isBot ? locobotsMetadataRoot : playerActorsMetadataRoot;
            return metadataRoot.Actors?.Find(metadata => metadata.ArticuleId == articuleId);
        }

        public LocationsActorsMetadataRoot GetActorsMetadataRoot(bool isBot) {
            return isBot ? locobotsMetadataRoot : playerActorsMetadataRoot;
        }
    }
}

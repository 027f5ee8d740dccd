/*
 * While the locations client is connected, a coroutine sends a no-op command about every ten
 * seconds through a sender fetched from the convergence object. Registering in Awake lets this
 * component receive connection state changes, and the sender is fetched in Start; each change
 * stops the loop and restarts it only for Connected.
 */
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.Locations.Client.Abstractions;
using Prividex.Code.Modules.Locations.OutgoingCommandsSending.Abstractions;
using System;
using System.Collections;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.NoopSender
{
    class LocationsNoopSender : MonoBehaviour, ILocationsClientConnectionStateChangeResponder
    {
        [SerializeField]
        private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence locationsConvergence = default;

        private ILocationsOutgoingCommandsSender sender = default;

        void Awake()
        {
            locationsConvergence.Register(this);
        }

        void Start()
        {
            sender = locationsConvergence.Ask<ILocationsOutgoingCommandsSender>();
        }

        public void RespondToLocationsConnectionStateChange(ClientConnectionState newState)
        {
            // Stopping first keeps at most one loop alive, so repeated Connected notices don't
            // multiply the sends.
            StopAllCoroutines();

            if (newState == ClientConnectionState.Connected)
            {
                StartCoroutine(this.SendNoopPeriodically());
            }
        }

        private IEnumerator SendNoopPeriodically()
        {
            while (true)
            {
                DateTime lastCheckTime = DateTime.UtcNow;

                // Yields once per frame until ten seconds of UTC wall-clock time have passed, so
                // the interval does not depend on frame rate.
                do
                {
                    yield return null;
                }

                while ((DateTime.UtcNow - lastCheckTime).TotalSeconds < 10);

                sender.SendNoop();
            }
        }
    }
}

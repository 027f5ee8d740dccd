/*
 * Logs the user out once they have stayed logged in, with the app out of focus and the locations
 * client disconnected, for a set time. Each login, logout, connection or focus callback updates
 * one flag and calls Check, which starts or cancels a countdown coroutine.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.Locations.Client.Abstractions;
using System;
using System.Collections;
using UnityEngine;

namespace Prividex.Code.Modules.Inactivity
{
    class InactivityController : MonoBehaviour, ILocationsClientConnectionStateChangeResponder, ILogInResponder, ILogoutResponder
    {
        [SerializeField]
        int inactivityTimeInSeconds = 300;

        [SerializeField]
        AbstractConvergence mainConvergence;

        [SerializeField]
        AbstractConvergence locationsConvergence;

        bool isConnected;
        bool isInFocus;
        bool isCountingDown;
        Coroutine countDownCoroutine;
        bool isLoggedIn;

        void Awake()
        {
            // Registering with both convergences is what delivers the login, logout and
            // connection-state callbacks here.
            mainConvergence.Register(this);
            locationsConvergence.Register(this);
        }

        public void RespondToLocationsConnectionStateChange(ClientConnectionState newState)
        {
            isConnected = newState == ClientConnectionState.Connected;
            Check();
        }

        void OnApplicationFocus(bool hasFocus)
        {
            isInFocus = hasFocus;
            Check();
        }

        void Check()
        {
            // The isCountingDown flag stops a second coroutine from starting while one runs.
            if (isLoggedIn && !isConnected && !isInFocus && !isCountingDown)
            {
                isCountingDown = true;
                countDownCoroutine = StartCoroutine(CountDown());
            }
            else if ((!isLoggedIn || isConnected || isInFocus) && isCountingDown)
            {
                // Any one condition clearing cancels the wait, so the next countdown starts again
                // from zero.
                isCountingDown = false;
                StopCoroutine(countDownCoroutine);
                countDownCoroutine = null;
            }
        }

        IEnumerator CountDown()
        {
            // Elapsed time is wall-clock UTC checked once per frame, so with the default 300 the
            // logout runs on the first frame at least 300 seconds after the start.
            DateTime lastCheckTime = DateTime.UtcNow;
            do
            {
                yield return null;
            }
            while ((DateTime.UtcNow - lastCheckTime).TotalSeconds < inactivityTimeInSeconds);
            mainConvergence.Ask<ILogoutPerformer>().LogoutByInactivity();
        }

        public void RespondAfterLogIn()
        {
            isLoggedIn = true;
            Check();
        }

        public void RespondAfterLogout()
        {
            isLoggedIn = false;
            Check();
        }
    }
}

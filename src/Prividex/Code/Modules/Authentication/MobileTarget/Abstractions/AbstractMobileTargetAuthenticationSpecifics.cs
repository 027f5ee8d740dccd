/*
 * Abstract Unity component that declares sign-in and character creation against a host URL, left
 * for subclasses to implement, with results reported through callbacks.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Modules.Authentication.MobileTarget.Abstractions
{
    public abstract class AbstractMobileTargetAuthenticationSpecifics : MonoBehaviour
    {
        /// <summary>
        /// Outcome is signalled by which callback is invoked, success or no user, rather than by a
        /// return value.
        /// </summary>
        public abstract void SignIn(string mainHostUrl, Action onSuccessCallback, Action onNoUserCallback);

        public abstract void CreateCharacter(string mainHostUrl, string nick, string raceAndGender, Action onSuccessCallback);
    }
}

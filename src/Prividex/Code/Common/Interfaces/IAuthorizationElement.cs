/*
 * Performs authorization and reports completion by calling the handleDone action.
 */
using System;

namespace Prividex.Code.Common.Interfaces {
    public interface IAuthorizationElement {
        void PerformAuthorization(Action handleDone);
    }
}

/*
 * Contract for a login flow that is launched, raises OnSuccess, and supplies main and statics host
 * addresses.
 */
using System;

namespace Prividex.Code.Modules.Authentication.Common {
    public interface IAuthenticationSubController {
        event Action OnSuccess;

        void LaunchAuthentication();
        string GetMainHostUrl();
        string GetStaticsHostUrl();
    }
}

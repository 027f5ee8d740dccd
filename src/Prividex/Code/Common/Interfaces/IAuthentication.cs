/*
 * Must be ready at application start, and announces a finished authentication through
 * OnAuthenticated.
 */
using System;

namespace Prividex.Code.Common.Interfaces {
    public interface IAuthentication : IMustReadyOnApplicationStart {
        event Action OnAuthenticated;
    }
}

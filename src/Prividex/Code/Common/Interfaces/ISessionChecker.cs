/*
 * Announces that the session has expired through OnSessionExpire.
 */
using System;

namespace Prividex.Code.Common.Interfaces {
    public interface ISessionChecker {
        event Action OnSessionExpire;
    }
}

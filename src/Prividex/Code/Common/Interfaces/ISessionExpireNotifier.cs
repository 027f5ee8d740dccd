/*
 * Gives listeners a parameterless event that is raised when the session expires.
 */
using System;

namespace Prividex.Code.Common.Interfaces
{
    public interface ISessionExpireNotifier
    {
        event Action OnSessionExpire;
    }
}

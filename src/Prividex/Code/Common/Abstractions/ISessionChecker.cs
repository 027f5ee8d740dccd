/*
 * Raises OnSessionExpire when the session is found to have expired.
 */
using System;

namespace Prividex.Code.Common.Abstractions
{
    public interface ISessionChecker
    {
        event Action OnSessionExpire;
    }
}

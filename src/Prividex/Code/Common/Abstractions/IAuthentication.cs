/*
 * Exposes OnAuthenticated and OnReady events, plus an IsReady flag to poll.
 */
using System;

namespace Prividex.Code.Common.Abstractions
{
    public interface IAuthentication
    {
        event Action OnAuthenticated;
        event Action OnReady;
        bool IsReady { get; }
    }
}

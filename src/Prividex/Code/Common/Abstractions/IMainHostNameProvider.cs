/*
 * Gives the main host URL, with OnReady and IsReady for readiness.
 */
using System;

namespace Prividex.Code.Common.Abstractions
{
    public interface IMainHostNameProvider
    {
        string GetMainHostUrl();
        event Action OnReady;
        bool IsReady { get; }
    }
}

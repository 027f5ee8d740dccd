/*
 * Gives the statics host URL, with OnReady and IsReady for readiness.
 */
using System;

namespace Prividex.Code.Common.Abstractions
{
    public interface IStaticsHostUrlProvider
    {
        string GetStaticsHostUrl();
        event Action OnReady;
        bool IsReady { get; }
    }
}

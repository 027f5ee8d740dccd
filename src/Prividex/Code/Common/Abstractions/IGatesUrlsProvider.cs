/*
 * Supplies three gate URLs (hardcoded, scripts and statics), with an OnReady event and an IsReady
 * flag.
 */
using System;

namespace Prividex.Code.Common.Abstractions
{
    public interface IGatesUrlsProvider
    {
        string GetHardcodedGateUrl();
        string GetScriptsGateUrl();
        string GetStaticsGateUrl();
        event Action OnReady;
        bool IsReady { get; }
    }
}

/*
 * Must be ready at application start, and then gives the hardcoded, scripts and statics gate urls.
 */
namespace Prividex.Code.Common.Interfaces {
    public interface IGatesUrlsProvider : IMustReadyOnApplicationStart {
        string GetHardcodedGateUrl();
        string GetScriptsGateUrl();
        string GetStaticsGateUrl();
    }
}

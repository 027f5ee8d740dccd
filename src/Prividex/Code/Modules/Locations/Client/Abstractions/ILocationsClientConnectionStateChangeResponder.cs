using Prividex.Code.Common.Interfaces;

namespace Prividex.Code.Modules.Locations.Client.Abstractions
{
    /// <summary>
    /// Told when the locations server connection changes state.
    /// </summary>
    public interface ILocationsClientConnectionStateChangeResponder
    {
        void RespondToLocationsConnectionStateChange(ClientConnectionState newState);
    }
}

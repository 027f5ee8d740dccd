/*
 * Contract for responding to an incoming locations command given as raw bytes.
 */
namespace Prividex.Code.Modules.Locations.Commons
{
    public interface ILocationsIncomingRawCommandsResponder
    {
        void RespondToLocationsIncomingRawCommand(byte[] bytes);
    }
}

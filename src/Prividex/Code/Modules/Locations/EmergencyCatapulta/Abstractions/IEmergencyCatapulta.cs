/*
 * Declares a contract with one parameterless operation that returns no result.
 */
namespace Prividex.Code.Modules.Locations.EmergencyCatapulta.Abstractions
{
    public interface IEmergencyCatapulta
    {
        void EjectEject();
    }
}

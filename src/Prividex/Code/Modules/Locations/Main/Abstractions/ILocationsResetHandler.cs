/*
 * Contract for objects notified, with no arguments, when locations are reset.
 */
namespace Prividex.Code.Modules.Locations.Main.Abstractions
{
    public interface ILocationsResetHandler
    {
        void HandleLocationsReset();
    }
}

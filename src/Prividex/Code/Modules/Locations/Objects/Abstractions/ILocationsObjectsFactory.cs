/*
 * Hands out a locations object built from run data and takes it back once the caller is finished
 * with it.
 */
namespace Prividex.Code.Modules.Locations.Objects.Abstractions
{
    public interface ILocationsObjectsFactory
    {
        ILocationsObject TakeFromFactory(LocationsObjectRunData runData);
        void ReturnToFactory(ILocationsObject locationsObject);
    }
}

/*
 * Declares how a background is obtained for given run data and later handed back to the factory.
 */
#region


#endregion // usings

namespace Prividex.Code.Modules.Locations.Backgrounds.Abstractions
{
    public interface ILocationsBackgroundsFactory
    {
        ILocationsBackground TakeFromFactory(LocationsBackgroundRunData runData);
        
        void                 ReturnToFactory(ILocationsBackground background);
    }
}

/*
 * Contract for code that reacts after initial location visibility is calculated.
 */
namespace Prividex.Code.Modules.Locations.Commons
{
    public interface ILocationsAfterInitialVisibilityCalculationHandler
    {
        void HandleAfterInitialVisibilityCalculation();
    }
}

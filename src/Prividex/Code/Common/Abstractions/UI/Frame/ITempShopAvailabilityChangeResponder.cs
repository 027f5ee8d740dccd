/*
 * Contract with one callback that receives, as a boolean, whether the temporary shop is available.
 */
namespace Prividex.Code.Common.Abstractions.UI.Frame
{
    public interface ITempShopAvailabilityChangeResponder
    {
        void RespondToTempShopAvailabilityChange(bool isTempShopAvailable);
    }
}

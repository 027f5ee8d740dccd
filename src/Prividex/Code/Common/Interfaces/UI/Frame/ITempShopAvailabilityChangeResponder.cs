/*
 * Callback contract for a change in temporary shop availability; it passes whether that shop is
 * now available.
 */
namespace Prividex.Code.Common.Interfaces.UI.Frame
{
    public interface ITempShopAvailabilityChangeResponder
    {
        void RespondToTempShopAvailabilityChange(bool isTempShopAvailable);
    }
}

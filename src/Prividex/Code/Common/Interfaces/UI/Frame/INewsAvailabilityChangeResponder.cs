/*
 * Callback contract for a change in news availability; it passes whether news is now available.
 */
namespace Prividex.Code.Common.Interfaces.UI.Frame
{
    public interface INewsAvailabilityChangeResponder
    {
        void RespondToNewsAvailabilityChange(bool isNewsAvailable);
    }
}

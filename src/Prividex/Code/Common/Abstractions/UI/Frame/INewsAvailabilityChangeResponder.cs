/*
 * Contract for a component told when news availability changes; its one method receives the new
 * state as a boolean.
 */
namespace Prividex.Code.Common.Abstractions.UI.Frame
{
    public interface INewsAvailabilityChangeResponder
    {
        void RespondToNewsAvailabilityChange(bool isNewsAvailable);
    }
}

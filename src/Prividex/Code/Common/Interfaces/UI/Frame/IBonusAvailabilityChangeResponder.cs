/*
 * Callback contract for a change in bonus availability; it passes whether a bonus is now
 * available.
 */
namespace Prividex.Code.Common.Interfaces.UI.Frame
{
    public interface IBonusAvailabilityChangeResponder
    {
        void RespondToBonusAvailabilityChange(bool isBonusAvailable);
    }
}

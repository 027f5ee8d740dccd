/*
 * Implementers are told when bonus availability changes, with the new value.
 */
namespace Prividex.Code.Common.Abstractions.UI.Frame
{
    public interface IBonusAvailabilityChangeResponder
    {
        void RespondToBonusAvailabilityChange( bool isBonusAvailable );
    }
}

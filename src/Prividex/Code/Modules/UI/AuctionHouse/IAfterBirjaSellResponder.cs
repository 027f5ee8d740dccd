/*
 * Declares one parameterless callback for objects acting after an exchange sale.
 */
namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal interface IAfterBirjaSellResponder
    {
        void RespondAfterBirjaSell();
    }
}

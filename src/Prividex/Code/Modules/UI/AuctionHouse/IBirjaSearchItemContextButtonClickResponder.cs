/*
 * Declares a one-method contract that implementers fulfil to handle a clicked lot item.
 */
namespace Prividex.Code.Modules.UI.AuctionHouse {
    using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

    internal interface IBirjaSearchItemContextButtonClickResponder {
        void RespondToLotItemContextButtonClick(
            IItem item);
    }
}

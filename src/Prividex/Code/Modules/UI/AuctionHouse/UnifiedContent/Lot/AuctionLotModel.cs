/*
 * Holds the data for one auction lot or Birja entry, which AuctionLotView reads. ExpiresInSeconds
 * is the only property that notifies: it raises OnExpirationChange so the view can redraw the
 * countdown.
 */
using System;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot
{
   internal class AuctionLotModel
   {
      internal event Action OnExpirationChange;
      internal string LotId { get; set; }
      internal int HaveSuchItemsCount { get; set; }
      internal long OwnerId { get; set; }
      internal bool IsAnonymous { get; set; }
      internal bool IsFillOrKill { get; set; }
      internal string OwnerNickname { get; set; }
      internal int OwnerLevel { get; set; }
      internal long BidderId { get; set; }
      internal string BidderNickname { get; set; }
      internal int BidderLevel { get; set; }
      internal long BidPrice { get; set; }
      internal int MinimumBidStep { get; set; }
      internal long BuyoutPrice { get; set; }
      internal long BirjaPricePerPiece { get; set; }
      internal int BirjaDemand { get; set; }
      internal int BirjaInStock { get; set; }
      /// <summary>
      /// The setter raises OnExpirationChange only when the value actually changes, so setting 120
      /// twice fires once, and setting 0 on a fresh model fires nothing because the backing field
      /// starts at 0.
      /// </summary>
      internal int ExpiresInSeconds
      {
         get => expiresInSeconds;
         set
         {
            if (value != expiresInSeconds) {
               expiresInSeconds = value;
               OnExpirationChange?.Invoke();
            }
         }
      }
      internal IItemModel Item { get; set; }
      internal bool IsCrystalMode { get; set; }
      internal bool IsFavorite { get; set; }

      private int expiresInSeconds;
   }
}

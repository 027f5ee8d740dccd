/*
 * Holds one auction lot's data for a row view: seller, bidder, current user, prices, item and time
 * left. Only ExpiresInSeconds raises an event. Changes to any other property reach no listener, so
 * a row shows them only after it is set up again.
 */
using System;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent.Lot {
    internal class AuctionLotModel : ScriptableObject {
        int expiresInSeconds;

        internal event Action OnExpirationChange;

        internal string LotId { get; set; }

        internal long OwnerId { get; set; }
        internal string OwnerNickname { get; set; }
        internal int OwnerLevel { get; set; }

        internal long BidderId { get; set; }
        internal string BidderNickname { get; set; }
        internal int BidderLevel { get; set; }

        internal long CurrentUserId { get; set; }

        internal long BidPrice { get; set; }

        internal int MinimumBidStep { get; set; }

        internal long BuyoutPrice { get; set; }

        internal int ExpiresInSeconds {
            get => expiresInSeconds;
            set {
                // Assigning the current value again does nothing, so listeners run only on a real
                // change.
                if(value == expiresInSeconds) {
                    return;
                }

                expiresInSeconds = value;
                OnExpirationChange?.Invoke();
            }
        }

        internal IItemModel Item { get; set; }

        internal bool IsCrystalMode { get; set; }

        internal bool IsFavorite { get; set; }
    }
}

/*
 * Holds the auction configuration and the live clan-money state that AuctionInstanceController
 * parses from XML. Plain auto-properties carry settings fixed at load time. Five backing fields
 * sit behind properties whose setters raise their event only when the new value differs, so
 * assigning an unchanged value notifies no one.
 */
using System;
using System.Collections.Generic;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal class AuctionInstanceModel
    {
        private int birjaEntriesCurrentQuantity;
        private bool isAddLotAvailable;
        private decimal clanCrystals;
        private int clanCoins;
        private bool useClanMoney;

        internal event Action OnUseClanMoneyChange;
        /// <summary>
        /// Raised by both the ClanCoins and ClanCrystals setters, so a listener cannot tell from
        /// the event alone which one changed.
        /// </summary>
        internal event Action OnClanMoneyChange;
        internal event Action OnAddLotAvailabilityChange;
        internal event Action OnBirjaEntriesCurrentQuantityChange;

        internal bool IsCrystal { get; set; }
        internal bool ClanMoneyAllowed { get; set; }
        internal List<AuctionLifetimeData> Lifetimes { get; set; }
        /// <summary>
        /// Null when the config has no kind_groups. Otherwise it holds only the root categories,
        /// and deeper ones hang off their children lists.
        /// </summary>
        internal List<AuctionCategoryModel> Categories { get; set; }
        internal int MinimumPriceBase { get; set; }
        /// <summary>
        /// Every Percent property here stores a fraction, such as 0.15 for a raw value of 15. Base
        /// properties hold whole amounts.
        /// </summary>
        internal decimal MinimumPricePercent { get; set; }
        internal int BirjaMinimumPriceBase { get; set; }
        internal decimal BirjaMinimumPricePercent { get; set; }
        internal int BidStepMinimumBase { get; set; }
        internal decimal BidStepMinimumPercent { get; set; }
        internal int BidStepMaximumBase { get; set; }
        internal decimal BidStepMaximumPercent { get; set; }
        internal int BirjaEntriesMaximumQuantity { get; set; }

        internal int BirjaEntriesCurrentQuantity
        {
            get => birjaEntriesCurrentQuantity;
            set
            {
                if (value != birjaEntriesCurrentQuantity)
                {
                    birjaEntriesCurrentQuantity = value;
                    OnBirjaEntriesCurrentQuantityChange?.Invoke();
                }
            }
        }

        internal decimal TaxDiscountPercent { get; set; }
        internal decimal BirjaTaxDiscountPercent { get; set; }
        internal int BuyTaxBase { get; set; }
        internal decimal BuyTaxPercent { get; set; }
        internal int BirjaSellTaxBase { get; set; }
        internal decimal BirjaSellTaxPercent { get; set; }
        internal int BirjaNewEntryHightlightPrice { get; set; }

        internal bool IsAddLotAvailable
        {
            get => isAddLotAvailable;
            set
            {
                if (value != isAddLotAvailable)
                {
                    isAddLotAvailable = value;
                    OnAddLotAvailabilityChange?.Invoke();
                }
            }
        }

        internal decimal ClanCrystals
        {
            get => clanCrystals;
            set
            {
                // Decimal equality ignores scale, so changing 1.0 to 1.00 counts as no change and
                // raises no event.
                if (value != clanCrystals)
                {
                    clanCrystals = value;
                    OnClanMoneyChange?.Invoke();
                }
            }
        }

        internal int ClanCoins
        {
            get => clanCoins;
            set
            {
                if (value != clanCoins)
                {
                    clanCoins = value;
                    OnClanMoneyChange?.Invoke();
                }
            }
        }

        internal bool UseClanMoney
        {
            get => useClanMoney;
            set
            {
                // The toggle listener writes here on every change, and this check drops writes
                // that repeat the current value.
                if (value != useClanMoney)
                {
                    useClanMoney = value;
                    OnUseClanMoneyChange?.Invoke();
                }
            }
        }
    }
}

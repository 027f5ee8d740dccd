/*
 * Holds the auction's configuration values along with the few values that change at runtime. Four
 * properties (add-lot availability, clan crystals, clan coins and use-clan-money) have backing
 * fields and raise their event only when the new value differs, so assigning the same value again
 * notifies no one. The percent properties hold fractions, for example 0.15 for 15 percent. The
 * other configuration properties are plain auto-properties and raise no notification.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent;

namespace Prividex.Code.Modules.UI.Auction.Instance
{
    internal class AuctionInstanceModel
    {
        private bool isAddLotAvailable;
        private int clanCrystals;
        private int clanCoins;
        private bool useClanMoney;
        
        internal event Action OnUseClanMoneyChange;
        internal event Action OnClanMoneyChange;
        internal event Action OnAddLotAvailabilityChange;

        internal bool IsCrystal { get; set; }
        internal bool ClanMoneyAllowed { get; set; }
        internal List<LotLifetimeData> Lifetimes { get; set; }
        internal List<AuctionUnifiedContentCategoryModel> Categories { get; set; }

        internal int MinimumPriceBase { get; set; }
        internal decimal MinimumPricePercent { get; set; }
        internal int BidStepMinimumBase { get; set; }
        internal decimal BidStepMinimumPercent { get; set; }
        internal int BidStepMaximumBase { get; set; }
        internal decimal BidStepMaximumPercent { get; set; }
        internal decimal TaxDiscountPercent { get; set; }
        internal int BuyTaxBase { get; set; }
        internal decimal BuyTaxPercent { get; set; }

        internal bool IsAddLotAvailable
        {
            get => isAddLotAvailable;
            set
            {
                if (value == isAddLotAvailable)
                {
                    return;
                }

                isAddLotAvailable = value;
                OnAddLotAvailabilityChange?.Invoke();
            }
        }
        
        internal int ClanCrystals
        {
            get => clanCrystals;
            set
            {
                if (value == clanCrystals)
                {
                    return;
                }

                clanCrystals = value;
                // Clan coins and crystals share OnClanMoneyChange, so subscribers cannot tell
                // which balance changed and must read both.
                OnClanMoneyChange?.Invoke();
            }
        }

        internal int ClanCoins
        {
            get => clanCoins;
            set
            {
                if (value == clanCoins)
                {
                    return;
                }

                clanCoins = value;
                OnClanMoneyChange?.Invoke();
            }
        }

        internal bool UseClanMoney
        {
            get => useClanMoney;
            set
            {
                if (value == useClanMoney)
                {
                    return;
                }

                useClanMoney = value;
                OnUseClanMoneyChange?.Invoke();
            }
        }

        /// <summary>
        /// One lot lifetime entry: its length in seconds, a fixed TaxBase and a fractional
        /// TaxPercent, read from add_tax_base and add_tax_percent.
        /// </summary>
        internal class LotLifetimeData
        {
            internal int Seconds { get; set; }
            internal int TaxBase { get; set; }
            internal decimal TaxPercent { get; set; }
        }
    }
}

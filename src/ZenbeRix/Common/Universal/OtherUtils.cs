/*
 * Pushes each non-zero price component to the wallet in its own update call, carrying only that
 * component, and reports whether any update was made.
 */
using Prividex.Code.Common.Abstractions.UI;
using UnityEngine;

namespace ZenbeRix.Common.Universal
{
    public class OtherUtils
    {
        public static bool UpdateWallet(
            AbstractGeneralMoneyView wallet, 
            PriceAttributes prices
        )
        {
            bool result = false;
            if (prices.PriceMoney != 0)
            {
                wallet.UpdateFromValues(prices.PriceMoney, decimal.Zero, 0, 0);
                result = true;
            }
            if (prices.PriceReal != decimal.Zero)
            {
                // PriceReal is passed divided by 100, so 250 becomes 2.5.
                wallet.UpdateFromValues(0, prices.PriceReal/100, 0, 0);
                result = true;
            }
            if (prices.PriceTeeth != 0)
            {
                wallet.UpdateFromValues(0, decimal.Zero, prices.PriceTeeth, 0);
                result = true;
            }

            // Returns false when all three prices are zero, and the wallet is then left untouched.
            return result;
        }
    }
}

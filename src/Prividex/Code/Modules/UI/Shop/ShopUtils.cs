/*
 * Chooses between the large and normal shop item layouts from a badge count and money totals.
 */
using Prividex.Code.Common.Utils;

namespace Prividex.Code.Modules.UI.Shop
{
    /// <summary>
    /// Вспомогательные утилиты для работы с магазином.
    /// </summary>
    internal static class ShopUtils
    {
        /// <summary>
        /// Проверяет, нужно ли использовать Large shop item.
        /// </summary>
        internal static bool IsLarge(int badgesCount, params long[] moneyTotals)
        {
            if (badgesCount > 1)
            {
                return true;
            }

            if (badgesCount == 0)
            {
                return false;
            }

            // Any badgesCount other than 0 or above 1 reaches this point, including negative
            // values. Nonzero coin amounts from all totals add to one count. For example, one
            // total that yields nonzero amountB1 and amountB3 gives 2, which selects large.
            // Passing no totals leaves the count at 0, which gives false.
            int count = 0;

            foreach (var moneyTotal in moneyTotals)
            {
                MoneyAndCoinsInterconverter.ConvertMoneyToCoins(
                    moneyTotal,
                    out int amountB1,
                    out int amountB2,
                    out int amountB3);

                if (amountB1 != 0)
                    count++;
                if (amountB2 != 0)
                    count++;
                if (amountB3 != 0)
                    count++;
            }

            return count > 1;
        }
    }
}

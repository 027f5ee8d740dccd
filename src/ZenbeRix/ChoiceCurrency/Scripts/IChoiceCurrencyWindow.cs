/*
 * Contract for a window given three currency amounts and optional callbacks for accepting with an
 * int and for cancelling.
 */
using System;

namespace ZenbeRix.ChoiceCurrency.Scripts
{
    public interface IChoiceCurrencyWindow
    {
        void Set(long coinsValue, decimal premiumValue, long artValue, Action<int> acceptHandler = null,
            Action cancelHandler = null);
    }
}

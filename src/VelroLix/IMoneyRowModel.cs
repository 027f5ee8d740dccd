using System;

namespace VelroLix
{
    /// <summary>
    /// A sum in copper that MoneyRowPresenter shows as gold, silver and copper.
    /// </summary>
    public interface IMoneyRowModel
    {
        IObservable<int> GetMoneyObservable();
    }
}

/*
 * Keeps a money amount in a reactive property, so subscribers get the current value and each
 * change.
 */
using System;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class TradelikeUserMoneyModel : MonoBehaviour, IMoneyRowModel
    {
        private ReactiveProperty<int> _money = new ReactiveProperty<int>();

        internal void SetMoney(int value) => _money.Value = value;

        public IObservable<int> GetMoneyObservable() => _money;
    }
}

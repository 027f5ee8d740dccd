/*
 * Shows one trade side's money or tax as gold, silver and copper counts. Initialize subscribes to
 * either our user stream or theirs, depending on _type, and each incoming user redraws the three
 * coin texts. Deinitialize disposes the subscription so that a later Initialize can subscribe
 * again.
 */
using System;
using UniRx;
using UnityEngine;
using TMPro;

namespace VelroLix
{
    public class TradingMiniMoneyPresenter : MonoBehaviour, IService
    {
        #region Transform configuring

        [SerializeField] private TradeUserType _type;
        [SerializeField] private TradeUserMoneyType _moneyType;

        #endregion

        #region Model configuring

        [SerializeField] private TradeModel _model;

        #endregion

        #region Data view configuring

        [SerializeField] private TextMeshProUGUI _goldCoins;
        [SerializeField] private TextMeshProUGUI _silverCoins;
        [SerializeField] private TextMeshProUGUI _copperCoins;

        [SerializeField] private GameObject[] _goldCoinsGroup;
        [SerializeField] private GameObject[] _silverCoinsGroup;
        [SerializeField] private GameObject[] _copperCoinsGroup;

        #endregion

        #region Binding

        private IDisposable _usersCt;

        #endregion

        #region IService implementation

        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            // The null check stops repeated Initialize calls from stacking subscriptions.
            if (_usersCt == null) _usersCt = (_type == TradeUserType.We ? _model.We : _model.Them).Subscribe(onUserCame);
        }

        private void onUserCame(TradeUser user)
        {
            var amount = _moneyType == TradeUserMoneyType.Tax ? user.Tax : user.Money;

            // 100 copper make a silver and 100 silver make a gold; for 123456, gold = 12, silver =
            // (123456 - 120000) / 100 = 34, and copper = 123456 - 120000 - 3400 = 56.
            int gold = amount / 10000;
            int silver = (amount - gold * 10000) / 100;
            int copper = amount - gold * 10000 - silver * 100;

            manageCoinGroups(_goldCoinsGroup, gold, _goldCoins);

            manageCoinGroups(_silverCoinsGroup, silver, _silverCoins);

            manageCoinGroups(_copperCoinsGroup, copper, _copperCoins);
        }

        private void manageCoinGroups(GameObject[] group, int amount, TextMeshProUGUI text)
        {
            // The icons in a denomination's group are hidden when its count is zero or less, but
            // the text is still set, so it shows "0".
            for (int i = 0; i < group.Length; i++)
                group[i].SetActive(amount > 0);

            text.text = amount.ToString();
        }

        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            _usersCt?.Dispose();
            _usersCt = null;
        }
        #endregion
    }
}

/*
 * Shows an amount of money split into gold, silver and copper, updating the three labels and
 * showing or hiding each coin group whenever the model's money observable emits.
 */
using System;
using UnityEngine;
using TMPro;
using UniRx;

namespace VelroLix
{
    [Serializable]
    public class IMoneyRowModelContainer : IUnifiedContainer<IMoneyRowModel> {}
    
    public class MoneyRowPresenter : MonoBehaviour
    {
        [SerializeField]
        private IMoneyRowModelContainer _model;
        
        [SerializeField]
        private TextMeshProUGUI _goldCoins;
        
        [SerializeField]
        private TextMeshProUGUI _silverCoins;
        
        [SerializeField]
        private TextMeshProUGUI _copperCoins;

        [SerializeField]
        private GameObject[] _goldCoinsGroup;

        [SerializeField]
        private GameObject[] _silverCoinsGroup;

        [SerializeField]
        private GameObject[] _copperCoinsGroup;

        [SerializeField]
        private bool _showZero = true;
        
        private IDisposable _usersCt = null;
        
        
        void Start()
        {
            if (_usersCt == null)
                _usersCt = _model.Interface.GetMoneyObservable().Subscribe(onUserCame);
            
            // Before the first value arrives only the copper group is set up: it shows "0" and is
            // visible when _showZero is set.
            manageCoinGroups(_copperCoinsGroup, 0, _copperCoins, _showZero);
        }


        private void onUserCame(int money)
        {
            // One gold is 10000 and one silver 100 of the base unit; e.g. 123456 splits into 12
            // gold, 34 silver and 56 copper.
            var gold = money / 10000;
            var silver = (money - gold * 10000) / 100;
            var copper = money - gold * 10000 - silver * 100;

            manageCoinGroups(_goldCoinsGroup, gold, _goldCoins);
            manageCoinGroups(_silverCoinsGroup, silver, _silverCoins);
            // Zero copper stays visible only when gold and silver are also zero, so 0 still shows
            // as "0" copper while 10000 shows gold alone.
            manageCoinGroups(_copperCoinsGroup, copper, _copperCoins, gold == 0 && silver == 0);
        }
        

        private void manageCoinGroups(GameObject[] group, int amount, TextMeshProUGUI text, bool showZero = false)
        {
            for (int i = 0; i < group.Length; i++)
                group[i].SetActive(amount > 0 || showZero);
            text.text = amount.ToString();
        }

        
        private void OnDestroy()
        {
            _usersCt?.Dispose();
             _usersCt =  null;
        }
    }
}

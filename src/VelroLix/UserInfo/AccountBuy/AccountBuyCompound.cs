/*
 * Fills the account tab from a parsed offer list. The player's own card is set first. Then the
 * cards under the root are rebuilt from the prefab, one per offered account, in the model's order.
 */
using UnityEngine;

namespace VelroLix.UserInfo.AccountBuy
{
    /// <summary>
    /// The account tab's content: the player's current account card, then a card per account on offer.
    /// </summary>
    public class AccountBuyCompound : MonoBehaviour
    {
        [SerializeField] private AccountCompound _currentAccount;
        [SerializeField] private AccountCompound _accountPrefab;
        [SerializeField] private RectTransform _accountsRoot;

        internal void SetModel(AccountBuyModel model, VelroLix.CharacterInfo.UserInfo userInfo)
        {
            _currentAccount.SetModel(userInfo, model);

            // Clears the cards of an earlier call so they don't pile up. The prefab is skipped
            // because it sits under the same root and every clone copies it.
            for (int i = 0; i < _accountsRoot.childCount; i++)
                if (_accountsRoot.GetChild(i).gameObject != _accountPrefab.gameObject)
                    Destroy(_accountsRoot.GetChild(i).gameObject);

            foreach (var account in model.Accounts)
            {
                var card = _accountPrefab.InstantiateUnder<AccountCompound>(_accountsRoot);
                card.name = account.Title;
                card.gameObject.SetActive(true);
                card.SetModel(account);
            }
        }
    }
}

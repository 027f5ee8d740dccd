/*
 * Root of the character info main tab. It passes the user model to the personal data, professions,
 * statistics, player info and account controllers in that order, then replaces the preloader with
 * content. The buy-account view and the main content are never shown together; GoToBuyAccountView
 * and GoBack switch between them.
 */
using UnityEngine;

namespace VelroLix.CharacterInfo.Main
{
    public class MainController : MonoBehaviour
    {
        [SerializeField] private CharacterInfoPersonalDataController _personalDataController;
        [SerializeField] private CharacterInfoProfessionsCompound _professionsController;
        [SerializeField] private CharacterInfoStatisticsCompound _statisticsController;
        [SerializeField] private CharacterInfoPlayerInfoController _playerInfoController;
        [SerializeField] private CharacterInfoAccountController _accountController;
        [SerializeField] private GameObject _mainGO;
        [SerializeField] private GameObject _preloaderGO;
        [SerializeField] private GameObject _buyAccountGO;

        private bool _isBuyingAccount;

        /// <summary>
        /// The preloader covers the tab each time it is enabled, until manageGos runs.
        /// </summary>
        private void OnEnable() => _preloaderGO.SetActive(true);

        internal void SetModel(UserInfo userInfo)
        {
            _personalDataController.SetModel(userInfo);
            _professionsController.SetModel(userInfo.Profs);
            _statisticsController.SetModel(userInfo.Stats);
            _playerInfoController.SetModel(userInfo);
            _accountController.SetModel(userInfo);
            manageGos();
        }

        public void GoToBuyAccountView()
        {
            _isBuyingAccount = true;
            manageGos();
        }
        
        public void GoBack()
        {
            _isBuyingAccount = false;
            manageGos();
        }

        /// <summary>
        /// Hides the preloader on every call, including a switch to the buy-account view before a
        /// model has arrived.
        /// </summary>
        private void manageGos()
        {
            _buyAccountGO.SetActive(_isBuyingAccount);
            _preloaderGO.SetActive(false);
            _mainGO.SetActive(!_isBuyingAccount);
        }
    }
}

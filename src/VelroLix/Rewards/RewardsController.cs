/*
 * Loads the rewards model for a user and binds it to the header and the three reward tabs.
 * SetModel stores the user's id, level and read-only flag, shows the preloader and starts
 * ReloadModel. Each reload builds a new loader, and when the loader delivers a model the previous
 * tab and filters are copied into it before the views are rebound, so a reload keeps the user's
 * selection. The model can request another reload through OnReloadRequested. While this object is
 * enabled, the tab buttons switch the model's current tab.
 */
using Prividex.Code.Common.Interfaces;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.PlayerData;
using VelroLix.CharacterInfo;
using UnityEngine;

namespace VelroLix.Rewards
{
    public class RewardsController : ConvergedMonoBehaviour
    {
        [SerializeField] private HeaderController _headerController;
        [SerializeField] private RewardsTabController _permanentMedalsTab;
        [SerializeField] private RewardsTabController _permanentAchievementsTab;
        [SerializeField] private RewardsTabController _temporaryMedalsAndAchievementsTab;
        [SerializeField] private GameObject _preloaderView;
        [SerializeField] private RewardsView _rewardsView;

        private RewardsModelLoaderController _modelController;
        private RewardsModel _model;

        private bool _readOnly;
        private long _userId;
        private int _userLevel;

        public void SetModel(VelroLix.CharacterInfo.UserInfo userInfo)
        {
            Run();
            _readOnly          = userInfo.ReadOnly;
            _userId            = userInfo.UserId;
            _userLevel         = userInfo.Level;
            
            _preloaderView.SetActive(true);

            ReloadModel();
            _rewardsView.SetModel(userInfo);
        }

        public void ReloadModel()
        {
            // Defaults for the first load: permanent medals, no name filter, stat -1 (the blank
            // dropdown entry), and all toggles off.
            var defaultTab = RewardTab.PermanentMedals;
            string defaultNameFilter = null;
            var defaultStatFilter = -1;
            var defaultIsBuyableOnlyFilter = false;
            var defaultIsUnpassedOnlyFilter = false;
            var defaultIsLevelFitOblyFilter = false;
            
            if (_model != null)
            {
                // The old model stops triggering reloads; the new model subscribes in the
                // callback.
                _model.OnReloadRequested -= ReloadModel;
                defaultTab = _model.CurrentTab;
                defaultNameFilter = _model.NameFilter;
                defaultStatFilter = _model.StatFilter;
                defaultIsBuyableOnlyFilter = _model.IsBuyableOnlyFilter;
                defaultIsLevelFitOblyFilter = _model.IsLevelFitOblyFilter;
                defaultIsUnpassedOnlyFilter = _model.IsUnpassedOnlyFilter;
            }

            _modelController = new RewardsModelLoaderController(Convergence, gameObject, _readOnly, _userId, _userLevel);
            
            _modelController.LoadModel(model =>
            {
                // True only for the first model delivered.
                var needInitialReload = _model == null;
                _model = model;
                // Filters are copied before the views are bound, so the header reads the preserved
                // values.
                model.CurrentTab = defaultTab;
                model.NameFilter = defaultNameFilter;
                model.StatFilter = defaultStatFilter;
                model.IsBuyableOnlyFilter = defaultIsBuyableOnlyFilter;
                model.IsLevelFitOblyFilter = defaultIsLevelFitOblyFilter;
                model.IsUnpassedOnlyFilter = defaultIsUnpassedOnlyFilter;
                _headerController.SetModel(model);
                _permanentMedalsTab.SetModel(model, Convergence);
                _permanentAchievementsTab.SetModel(model, Convergence);
                _temporaryMedalsAndAchievementsTab.SetModel(model, Convergence);
                model.OnReloadRequested += ReloadModel;
                
                if (needInitialReload)
                {
                    // Only the first load hides the preloader and selects the permanent medals
                    // tab; later reloads keep the restored tab.
                    _preloaderView.SetActive(false);
                    setTabActive(RewardTab.PermanentMedals);
                }
            });
        }

        private void OnEnable()
        {
            _permanentMedalsTab.OnTabButtonClick += setTabActive;
            _permanentAchievementsTab.OnTabButtonClick += setTabActive;
            _temporaryMedalsAndAchievementsTab.OnTabButtonClick += setTabActive;
        }

        private void setTabActive(RewardTab tab)
        {
            // Tab clicks before the first model is delivered are ignored.
            if (_model == null)
                return;
            _model.CurrentTab = tab;
        }

        private void OnDisable()
        {
            _permanentMedalsTab.OnTabButtonClick -= setTabActive;
            _permanentAchievementsTab.OnTabButtonClick -= setTabActive;
            _temporaryMedalsAndAchievementsTab.OnTabButtonClick -= setTabActive;
        }
    }
}

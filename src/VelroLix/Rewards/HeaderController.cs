/*
 * Connects the rewards header view to a RewardsModel: each view event writes one filter on the
 * model or resets them all, and the model is then handed to the view. SetModel must run before any
 * event arrives, since the handlers read _model.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.Rewards {
    public class HeaderController : MonoBehaviour {

        [SerializeField]
        private HeaderView _view;

        private RewardsModel _model;

        public void SetModel(RewardsModel model) {
            // Handlers are detached before reattaching, so calling SetModel again does not
            // register each one twice.
            if(_model != null) {
                _view.OnIsBuyableOnlyChange -= onIsBuyableOnlyChange;
                _view.OnIsLevelFitOnlyChange -= onIsLevelFitOnlyChange;
                _view.OnIsUnpassedOnlyChange -= onIsUnpassedOnlyChange;
                _view.OnResetButtonClick -= onResetButtonClick;
                _view.OnSearchStringChange -= onSearchStringChange;
                _view.OnStatsItemChange -= onStatsItemChange;
            }
            _model = model;
            _view.OnIsBuyableOnlyChange += onIsBuyableOnlyChange;
            _view.OnIsLevelFitOnlyChange += onIsLevelFitOnlyChange;
            _view.OnIsUnpassedOnlyChange += onIsUnpassedOnlyChange;
            _view.OnResetButtonClick += onResetButtonClick;
            _view.OnSearchStringChange += onSearchStringChange;
            _view.OnStatsItemChange += onStatsItemChange;
            _view.SetModel(model);
        }

        private void onIsBuyableOnlyChange(bool value) => _model.IsBuyableOnlyFilter = value;
        private void onIsLevelFitOnlyChange(bool value) => _model.IsLevelFitOblyFilter = value;
        private void onIsUnpassedOnlyChange(bool value) => _model.IsUnpassedOnlyFilter = value;
        private void onResetButtonClick() => _model.ResetFilters();
        private void onSearchStringChange(string value) => _model.NameFilter = value;
        /// <summary>
        /// The view's item index is shifted down by one before storing: item 0 becomes -1 and item
        /// 3 becomes 2.
        /// </summary>
        private void onStatsItemChange(int value) => _model.StatFilter = value -= 1;
    }
}

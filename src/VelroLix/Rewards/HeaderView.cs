/*
 * Binds the rewards header controls to a RewardsModel. Each control change is re-raised as one of
 * the internal events for whatever handles filtering, and model events refresh the header.
 * SetModel detaches the previous control listeners, loads the controls from the model's current
 * filters, and only then attaches new listeners, so the initial values are written before any
 * listener exists. The model's tab, purchase and filter events drive two local refreshers: one
 * relabels the buyable-only toggle and shows or hides the level-fit toggle by tab, and the other
 * writes the opened/total counter. The reset button raises its event and then reloads the controls
 * from the model.
 */
using System;
using Prividex.Code.Common;
using System.Linq;
using Prividex.Code.Common.Interfaces;
using TMPro;
using Prividex.Scripts.Extensions;
using com.rensavik.Unity.Convergence.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.Rewards
{
    public class HeaderView : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _searchInputField;

        [SerializeField] private TextMeshProUGUI _openedMedalsText;

        [SerializeField] private TMP_Dropdown _statsDropdown;
        [SerializeField] private TextMeshProUGUI _statsDropdownText;

        [SerializeField] private YourWalletView _yourWalletView;
        [SerializeField] private Toggle _isBuyableOnlyToggle;
        [SerializeField] private Toggle _isUnpassedOnlyToggle;
        [SerializeField] private Toggle _isLevelFitOblyToggle;
        [SerializeField] private TextMeshProUGUI _isBuyableOnlyToggleText;
        [SerializeField] private Button _resetButton;

        /// <summary>
        /// Source of the localization provider for every string in the header.
        /// </summary>
        [SerializeField] private ConvergenceConnectorValue _convergence;

        private RewardsModel _model;

        internal event Action OnResetButtonClick;
        internal event Action<string> OnSearchStringChange;
        internal event Action<int> OnStatsItemChange;
        internal event Action<bool> OnIsBuyableOnlyChange;
        internal event Action<bool> OnIsUnpassedOnlyChange;
        internal event Action<bool> OnIsLevelFitOnlyChange;
        
        public void SetModel(RewardsModel model)
        {
            // Runs only when rebinding: it clears the control listeners attached by the previous
            // call so that each control forwards to the events once.
            if (_model != null)
            {
                _searchInputField.onValueChanged.RemoveAllListeners();
                _statsDropdown.onValueChanged.RemoveAllListeners();
                _isBuyableOnlyToggle.onValueChanged.RemoveAllListeners();
                _isUnpassedOnlyToggle.onValueChanged.RemoveAllListeners();
                _isLevelFitOblyToggle.onValueChanged.RemoveAllListeners();
                _resetButton.onClick.RemoveAllListeners();
                
                _model.OnTabChanged -= _ => tabChanged();
                _model.OnSomeMedalBought -= tabChanged;
                _model.OnMedalsFiltered -= updateOpenedCounter;
            }
            
            // Runs while the old listeners are removed and the new ones are not yet added, so
            // writing the model's values into the controls raises none of the change events.
            initializeAllControls(model);
            
            // The stats dropdown caption is localized on the first binding only.
            if (_model == null)
                _statsDropdownText.text = _convergence.Value.Ask<IRawLocalizationDataProvider>().GetLocalizedString("Menu.pers_menu_characteristics");
            
            _yourWalletView.SetModel(model);
            _model = model;
            
            // Values are forwarded unchanged, and the dropdown index counts the blank entry at
            // position 0.
            _searchInputField.onValueChanged.AddListener(value => OnSearchStringChange?.Invoke(value));
            _statsDropdown.onValueChanged.AddListener(value =>
            {
                OnStatsItemChange?.Invoke(value);
            });
            _isBuyableOnlyToggle.onValueChanged.AddListener(value => OnIsBuyableOnlyChange?.Invoke(value));
            _isUnpassedOnlyToggle.onValueChanged.AddListener(value => OnIsUnpassedOnlyChange?.Invoke(value));
            _isLevelFitOblyToggle.onValueChanged.AddListener(value => OnIsLevelFitOnlyChange?.Invoke(value));
            _resetButton.onClick.AddListener(onResetClick);

            _model.OnTabChanged += _ => tabChanged();
            _model.OnSomeMedalBought += tabChanged;
            _model.OnMedalsFiltered += updateOpenedCounter;
            
            // Both refreshers run once right away so the header matches the new model before any
            // event arrives.
            tabChanged();
            updateOpenedCounter();

            void tabChanged()
            {
                // On the temporary tab the buyable-only toggle uses the price-based label and the
                // level-fit toggle is hidden. On the two permanent tabs the other label is used
                // and the toggle is shown.
                _isBuyableOnlyToggleText.text = model.CurrentTab == RewardTab.TemporaryMedalsAndAchievements
                    ? _convergence.GetLocalizedString("PersBot.available_by_price")
                    : _convergence.GetLocalizedString("PersBot.available_to_buy");

                _isLevelFitOblyToggle.gameObject.SetActive(!(_model.CurrentTab == RewardTab.TemporaryMedalsAndAchievements));
            }

            void updateOpenedCounter()
            {
                var total = 0;
                var opened = 0;
                
                // Picks the opened and total counts for the current tab; any other tab value
                // leaves both at 0.
                switch (_model.CurrentTab)
                {
                    case RewardTab.PermanentMedals:
                        total = _model.PermanentMedalsTotalCount;
                        opened = _model.PermanentMedalsOpenedCount;
                        break;
                    
                    case RewardTab.PermanentAchievements:
                        total = _model.PermanentAchievementsTotalCount;
                        opened = _model.PermanentAchievementsOpenedCount;
                        break;
                    
                    case RewardTab.TemporaryMedalsAndAchievements:
                        total = _model.TemporaryMedalsAndAchievementsTotalCount;
                        opened = _model.TemporaryMedalsAndAchievementsOpenedCount;
                        break;
                }

                var localizationProvider = _convergence.Value.Ask<IRawLocalizationDataProvider>();
                // For example, 3 opened of 10 gives the formManager.opened string, 3, the
                // formManager.from string, then 10, separated by spaces.
                _openedMedalsText.text = $"{localizationProvider.GetLocalizedString("formManager.opened")} {opened} {localizationProvider.GetLocalizedString("formManager.from")} {total}";
            }
        }

        private void onResetClick()
        {
            OnResetButtonClick?.Invoke();
            // Runs after the reset handlers, so the controls show whatever those handlers left in
            // the model. Because listeners are attached at this point, any control whose value
            // changes reports it through its event again.
            initializeAllControls(_model);
        }

        private void initializeAllControls(RewardsModel model)
        {
            // Rebuilds the options each time: a blank entry at index 0, followed by StatsList in
            // order.
            _statsDropdown.ClearOptions();
            var nowList = model.StatsList.Select(s => new TMP_Dropdown.OptionData(s)).ToList();
            nowList.Insert(0, new TMP_Dropdown.OptionData(string.Empty));
            _statsDropdown.AddOptions(nowList);
            
            // Every control is made interactable again here.
            _searchInputField.interactable = true;
            _statsDropdown.interactable = true;
            _isBuyableOnlyToggle.interactable = true;
            _isUnpassedOnlyToggle.interactable = true;
            _isLevelFitOblyToggle.interactable = true;
            _resetButton.interactable = true;

            _searchInputField.text = model.NameFilter;

            // StatFilter is shifted by one to allow for the blank entry: -1 selects index 0, and 2
            // selects index 3, which is the third stat.
            _statsDropdown.value = model.StatFilter + 1;

            _isBuyableOnlyToggle.isOn = model.IsBuyableOnlyFilter;
            _isUnpassedOnlyToggle.isOn = model.IsUnpassedOnlyFilter;
            _isLevelFitOblyToggle.isOn = model.IsLevelFitOblyFilter;
        }
    }
}

/*
 * Runs six filter toggles for the bonus set list and keeps a list of the ones switched on. Start
 * localizes each label, wires each toggle to its handler and records it by type. Every handler
 * adds or removes its type and then raises OnTogglesSelected with the same list instance that
 * ActiveToggles returns, so subscribers see later changes to it. MyClan is kept apart from Game,
 * Clan, Artefact and Individual by switching interactability, while Level has no such rule.
 */
using System;
using System.Collections.Generic;
using ZenbeRix.Common.Universal;
using static ZenbeRix.Common.Universal.Shortcuts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Scripts.BonusSets {
    public class BonusSetFiltersGroupCompound : MonoBehaviour {
        /// <summary>
        /// Raised after each toggle change and after clearing. The argument is the live internal
        /// list, not a copy.
        /// </summary>
        public event Action<List<ToggleType>> OnTogglesSelected;
        
        public List<ToggleType> ActiveToggles => _activeToggles;
        
        [SerializeField]
        private Toggle _gameToggle,
            _myClanToggle,
            _clanToggle,
            _levelToggle,
            _artefactToggle,
            _individualToggle;
        
        [SerializeField]
        private TextMeshProUGUI _gameToggleLabel,
            _myClanToggleLabel,
            _clanToggleLabel,
            _levelToggleLabel,
            _artefactToggleLabel,
            _individualToggleLabel;
        
        [SerializeField]
        private Button _clearFiltersButton;
        
        private Dictionary<ToggleType, Toggle> _togglesDictionary = new Dictionary<ToggleType, Toggle>();

        private List<ToggleType> _activeToggles = new List<ToggleType>();

        private void Start() {
            _clearFiltersButton.onClick.AddListener(OnClearFiltersButtonClicked);
            SetToggle(ToggleType.Game,_gameToggle, OnGameToggleValueChanged, _gameToggleLabel, "bonusset.toggle_game");
            SetToggle(ToggleType.MyClan,_myClanToggle, OnMyClanToggleValueChanged, _myClanToggleLabel, "bonusset.toggle_my_clan");
            SetToggle(ToggleType.Clan, _clanToggle, OnClanToggleValueChanged, _clanToggleLabel, "bonusset.toggle_clan");
            SetToggle(ToggleType.Level, _levelToggle, OnLevelToggleValueChanged, _levelToggleLabel, "bonusset.toggle_level");
            SetToggle(ToggleType.Artefact,_artefactToggle, OnArtefactToggleValueChanged, _artefactToggleLabel, "bonusset.toggle_artefact");
            SetToggle(ToggleType.Individual,_individualToggle, OnIndividualToggleValueChanged, _individualToggleLabel, "bonusset.toggle_individual");
        }

        /// <summary>
        /// Start calls this once per type, and Dictionary.Add would throw if a type were registered
        /// twice.
        /// </summary>
        private void SetToggle(ToggleType type, Toggle toggle, Action<bool> OnValueChangedHandler, TextMeshProUGUI label, string localizationKey) {
            label.text = Localization.GetLocalizedString(localizationKey);
            // The delegate's Invoke is added as the listener, so Unity passes the new isOn value
            // straight to the handler.
            toggle.onValueChanged.AddListener(OnValueChangedHandler.Invoke);
            _togglesDictionary.Add(type, toggle);
        }
        
        public void OnGameToggleValueChanged(bool value) {
            // MyClan becomes usable again only when Game and each other toggle that excludes it
            // are off. For example, turning Game off while Clan is on keeps MyClan disabled.
            _myClanToggle.interactable = !value && !_clanToggle.isOn && !_artefactToggle.isOn && !_individualToggle.isOn;

            if (value) {
                _activeToggles.TryAdd(ToggleType.Game);
            }
            else {
                _activeToggles.TryRemove(ToggleType.Game);
            }
            OnTogglesSelected?.Invoke(_activeToggles);
        }
        
        public void OnMyClanToggleValueChanged(bool value) {
            // Turning MyClan on locks the four toggles it excludes and leaves Level alone.
            _gameToggle.interactable = !value;
            _clanToggle.interactable = !value;
            _artefactToggle.interactable = !value;
            _individualToggle.interactable = !value;
            if (value) {
                _activeToggles.TryAdd(ToggleType.MyClan);
            }
            else {
                _activeToggles.TryRemove(ToggleType.MyClan);
            }
            OnTogglesSelected?.Invoke(_activeToggles);
        }
        
        public void OnClanToggleValueChanged(bool value) {
            _myClanToggle.interactable = !value;
            if (value) {
                _activeToggles.TryAdd(ToggleType.Clan);
            }
            else {
                _activeToggles.TryRemove(ToggleType.Clan);
            }
            OnTogglesSelected?.Invoke(_activeToggles);
        }
        
        public void OnLevelToggleValueChanged(bool value) {
            // Level has no exclusion rules, so its handler only updates the list and raises the
            // event.
            if (value) {
                _activeToggles.TryAdd(ToggleType.Level);
            }
            else {
                _activeToggles.TryRemove(ToggleType.Level);
            }
            OnTogglesSelected?.Invoke(_activeToggles);
        }
        
        public void OnArtefactToggleValueChanged(bool value) {
            _myClanToggle.interactable = !value;
            if (value) {
                _activeToggles.TryAdd(ToggleType.Artefact);
            }
            else {
                _activeToggles.TryRemove(ToggleType.Artefact);
            }
            OnTogglesSelected?.Invoke(_activeToggles);
        }
        
        public void OnIndividualToggleValueChanged(bool value) {
            _myClanToggle.interactable = !value;
            if (value) {
                _activeToggles.TryAdd(ToggleType.Individual);
            }
            else {
                _activeToggles.TryRemove(ToggleType.Individual);
            }
            OnTogglesSelected?.Invoke(_activeToggles);
        }
        
        public void OnClearFiltersButtonClicked() {
            foreach (var item in _togglesDictionary) {
                // Setting isOn on a toggle that was on fires its onValueChanged, so the per-type
                // handlers run, reset interactability and raise the event before the final one
                // below.
                item.Value.isOn = false;
            }
            // Clearing here empties the list whatever the handlers removed, so the final event
            // always carries an empty list.
            _activeToggles.Clear();
            OnTogglesSelected?.Invoke(_activeToggles);
        }
    }
}

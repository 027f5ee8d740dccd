/*
 * Edits the stored birthday through three dropdowns whose zero-based indices map to day, month and
 * year. SetModel rebuilds all options and selects the model's date. Dropdown changes touch only
 * temporary indices, so the model stays as it was until OnOkClicked converts them back, saves and
 * returns the parent to view mode. Cancel just returns to view mode, dropping the choices.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces;
using UnityEngine;

namespace VelroLix.CharacterInfo.Main
{
    internal class BirthdayEditController : PersonalDataControllerBase
    {
        [SerializeField] private TMPro.TMP_Dropdown _dayDropdown;
        
        [SerializeField] private TMPro.TMP_Dropdown _monthDropdown;
        
        [SerializeField] private TMPro.TMP_Dropdown _yearDropdown;
        
        [SerializeField] private BirthdayController _parentController;

        private int _temporaryDay;
        private int _temporaryMonth;
        private int _temporaryYear;

        /// <summary>
        /// Year shown at option index 0; year indices are offsets from it both when loading and
        /// when saving.
        /// </summary>
        private int _firstYear = 1920;
        
        internal override void SetModel(UserInfo userInfo)
        {
            base.SetModel(userInfo);
            
            var days = new List<TMPro.TMP_Dropdown.OptionData>();
            // Options 1 to 31 at indices 0 to 30, the same list for every month.
            for (int i = 1; i < 32; i++)
                days.Add(new TMPro.TMP_Dropdown.OptionData(i.ToString()));
            // Clearing first keeps repeated SetModel calls from duplicating options; the other
            // dropdowns do the same.
            _dayDropdown.ClearOptions();
            _dayDropdown.AddOptions(days);
            var rltp = Convergence.Ask<IRawLocalizationDataProvider>();
            
            // Twelve localized names in calendar order, so index 0 is January.
            List<TMPro.TMP_Dropdown.OptionData> months = new List<TMPro.TMP_Dropdown.OptionData>();

            months.Add(new TMPro.TMP_Dropdown.OptionData(rltp.GetLocalizedString("parts.january")));
            months.Add(new TMPro.TMP_Dropdown.OptionData(rltp.GetLocalizedString("parts.february")));
            months.Add(new TMPro.TMP_Dropdown.OptionData(rltp.GetLocalizedString("parts.martch")));
            months.Add(new TMPro.TMP_Dropdown.OptionData(rltp.GetLocalizedString("parts.april")));
            months.Add(new TMPro.TMP_Dropdown.OptionData(rltp.GetLocalizedString("parts.may")));
            months.Add(new TMPro.TMP_Dropdown.OptionData(rltp.GetLocalizedString("parts.june")));
            months.Add(new TMPro.TMP_Dropdown.OptionData(rltp.GetLocalizedString("parts.jule")));
            months.Add(new TMPro.TMP_Dropdown.OptionData(rltp.GetLocalizedString("parts.august")));
            months.Add(new TMPro.TMP_Dropdown.OptionData(rltp.GetLocalizedString("parts.september")));
            months.Add(new TMPro.TMP_Dropdown.OptionData(rltp.GetLocalizedString("parts.octomber")));
            months.Add(new TMPro.TMP_Dropdown.OptionData(rltp.GetLocalizedString("parts.november")));
            months.Add(new TMPro.TMP_Dropdown.OptionData(rltp.GetLocalizedString("parts.december")));
            _monthDropdown.ClearOptions();
            _monthDropdown.AddOptions(months);
            
            var years = new List<TMPro.TMP_Dropdown.OptionData>();
            // One option per year from _firstYear up to, but not including, the loop bound.
            for (int i = _firstYear; i < 2021; i++)
                years.Add(new TMPro.TMP_Dropdown.OptionData(i.ToString()));
            _yearDropdown.ClearOptions();
            _yearDropdown.AddOptions(years);

            // Model to index: day 5 becomes index 4, month 3 index 2, and a year 30 after
            // _firstYear index 30.
            _temporaryDay = userInfo.BirthdayDay - 1;
            _dayDropdown.value = _temporaryDay;
            _temporaryMonth = userInfo.BirthdayMonth - 1;
            _monthDropdown.value = _temporaryMonth;
            _temporaryYear = userInfo.BirthdayYear - _firstYear;
            _yearDropdown.value = _temporaryYear;
        }

        /// <summary>
        /// These handlers only record the chosen index; nothing reaches the model yet.
        /// </summary>
        public void OnDayChanged(int value) => _temporaryDay = value;

        public void OnMonthChanged(int value) => _temporaryMonth = value;

        public void OnYearChanged(int value) => _temporaryYear = value;

        public void OnCancelClicked() => _parentController.SetEdited(false);
        
        public void OnOkClicked()
        {
            // Reverse of SetModel: index 4 saves day 5, and year index 30 saves _firstYear + 30.
            _userInfo.BirthdayDay = _temporaryDay + 1;
            _userInfo.BirthdayMonth = _temporaryMonth + 1;
            _userInfo.BirthdayYear = _temporaryYear + _firstYear;
            
            savePersonalInfo();
            
            _parentController.SetEdited(false);
        }
    }
}

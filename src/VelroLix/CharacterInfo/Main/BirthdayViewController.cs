/*
 * Shows the birthday as day.month.year without padding; day 5, month 3 gives "5.3." then the year.
 */
using TMPro;
using UnityEngine;

namespace VelroLix.CharacterInfo.Main
{
    internal class BirthdayViewController : PersonalDataControllerBase
    {
        [SerializeField] private TextMeshProUGUI _text;
        
        internal override void SetModel(UserInfo userInfo)
        {
            base.SetModel(userInfo);
            
            _text.text = $"{userInfo.BirthdayDay}.{userInfo.BirthdayMonth}.{userInfo.BirthdayYear}";
        }
    }
}

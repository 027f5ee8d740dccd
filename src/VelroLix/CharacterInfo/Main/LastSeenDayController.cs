/*
 * Shows the last-seen date as day.month.year without padding, e.g. day 7, month 11 gives "7.11."
 * then the year.
 */
using TMPro;
using UnityEngine;

namespace VelroLix.CharacterInfo.Main
{
    internal class LastSeenDayController : PersonalDataControllerBase
    {
        [SerializeField] private TextMeshProUGUI _text;

        internal override void SetModel(UserInfo userInfo)
        {
            base.SetModel(userInfo);
            
            _text.text = $"{userInfo.LastSeenDay}.{userInfo.LastSeenMonth}.{userInfo.LastSeenYear}";
        }
    }
}

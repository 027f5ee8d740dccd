/*
 * Displays the user's arrival day, month and year joined by dots in that order, with no zero
 * padding, each time a model is set.
 */
using TMPro;
using UnityEngine;

namespace VelroLix.CharacterInfo.Main
{
    class ArrivalDayController : PersonalDataControllerBase
    {
        [SerializeField] private TextMeshProUGUI _text;

        internal override void SetModel(UserInfo userInfo)
        {
            base.SetModel(userInfo);
            _text.text = $"{userInfo.ArrivalDay}.{userInfo.ArrivalMonth}.{userInfo.ArrivalYear}";
        }
    }
}

/*
 * Shows the model's personal name unchanged; NameController calls SetModel each time view mode is
 * entered.
 */
using TMPro;
using UnityEngine;

namespace VelroLix.CharacterInfo.Main
{
    internal class NameViewController : PersonalDataControllerBase
    {
        [SerializeField] private TextMeshProUGUI _text;

        internal override void SetModel(UserInfo userInfo)
        {
            base.SetModel(userInfo);
            
            _text.text = userInfo.PersonalName;
        }
    }
}

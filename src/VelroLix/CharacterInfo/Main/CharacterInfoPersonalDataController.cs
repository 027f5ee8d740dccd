/*
 * Passes one user model to the base class and then to the name, birthday, arrival-day and
 * last-seen child controllers in turn, so a single SetModel refreshes the whole personal data
 * block.
 */
using com.rensavik.Unity.Converged;
using UnityEngine;

namespace VelroLix.CharacterInfo.Main
{
    class CharacterInfoPersonalDataController : PersonalDataControllerBase
    {
        [SerializeField] private NameController _nameController;
        [SerializeField] private BirthdayController _birthdayController;
        [SerializeField] private ArrivalDayController _arrivalDayController;
        [SerializeField] private LastSeenDayController _lasSeenDayController;

        internal override void SetModel(UserInfo userInfo)
        {
            base.SetModel(userInfo);
            _nameController.SetModel(userInfo);
            _birthdayController.SetModel(userInfo);
            _arrivalDayController.SetModel(userInfo);
            _lasSeenDayController.SetModel(userInfo);
        }
    }
}

/*
 * Writes the name into the model as the user types and keeps the name from when editing began so
 * Cancel can restore it. OK writes the field text, saves and asks the parent to show the view
 * again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.CharacterInfo.Main
{
    internal class NameEditController : PersonalDataControllerBase
    {
        [SerializeField] private TMP_InputField _inputField;

        [SerializeField] private NameController _parentController;

        private string _savedName;
        
        internal override void SetModel(UserInfo userInfo)
        {
            base.SetModel(userInfo);
            
            _inputField.text = userInfo.PersonalName;
            _savedName = userInfo.PersonalName;
            
            // Clears earlier runtime listeners so repeated SetModel calls don't stack handlers;
            // the text above was set while any earlier listener was still attached.
            _inputField.onValueChanged.RemoveAllListeners();
            _inputField.onValueChanged.AddListener(OnNameChanged);
        }

        /// <summary>
        /// Because of this, Cancel puts back the name the model held when editing began.
        /// </summary>
        public void OnNameChanged(string value) => _userInfo.PersonalName = value;

        public void OnCancelClicked()
        {
            _userInfo.PersonalName = _savedName;
            _parentController.SetEdited(false);
        }

        public void OnOkClicked()
        {
            _userInfo.PersonalName = _inputField.text;
            
            savePersonalInfo();
            
            _parentController.SetEdited(false);
        }
    }
}

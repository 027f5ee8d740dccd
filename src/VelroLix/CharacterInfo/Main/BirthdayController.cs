/*
 * Switches a birthday panel between a read-only view and an edit form. It passes the current user
 * to whichever of the two is shown and resizes the layout element to that panel's height. OnEnable
 * clears the edit flag, so after the object is re-enabled the next SetModel shows the view again.
 */
using TMPro;
using UnityEngine;

namespace VelroLix.CharacterInfo.Main
{
    class BirthdayController : PersonalDataControllerBase
    {
        [SerializeField] private GameObject _viewGo;
        [SerializeField] private GameObject _editGo;
        [SerializeField] private BirthdayViewController _viewController;
        [SerializeField] private BirthdayEditController _editController;
        [SerializeField] private CharacterInfoLayoutElement _element;
        
        private bool _isEdited;

        private void OnEnable() => _isEdited = false;

        internal override void SetModel(UserInfo userInfo)
        {
            base.SetModel(userInfo);
            SetEdited(_isEdited);
        }
        
        public void SetEdited(bool isEdited)
        {
            _isEdited = isEdited;
            _editGo.SetActive(_isEdited);
            _viewGo.SetActive(!_isEdited);
            if(_isEdited) _editController.SetModel(_userInfo);
            else _viewController.SetModel(_userInfo);
            // Height is read from the panel just activated: with a 40-high edit panel and a
            // 20-high view, the element is 40 in edit mode and 20 otherwise.
            _element.SetHeight(_isEdited ? _editGo.GetComponent<RectTransform>().sizeDelta.y : _viewGo.GetComponent<RectTransform>().sizeDelta.y);
        }
    }
}

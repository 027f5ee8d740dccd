/*
 * Switches the name block between a view child and an edit child, resetting to view mode whenever
 * enabled. SetEdited activates one child and gives it the current model so it refreshes. It then
 * sets the layout element's height to that child's sizeDelta height.
 */
using UnityEngine;

namespace VelroLix.CharacterInfo.Main
{
    public class NameController : PersonalDataControllerBase
    {
        [SerializeField] private GameObject _viewViewGo;
        
        [SerializeField] private GameObject _editViewGo;

        [SerializeField] private NameViewController _viewController;
        
        [SerializeField] private NameEditController _editController;
        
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
            
            _editViewGo.SetActive(_isEdited);
            _viewViewGo.SetActive(!_isEdited);
            
            if (_isEdited)
                _editController.SetModel(_userInfo);
            else
                _viewController.SetModel(_userInfo);
            
            // The height comes from whichever child was just activated, so the row follows the
            // shown form's size.
            _element.SetHeight(isEdited ? _editViewGo.GetComponent<RectTransform>().sizeDelta.y : _viewViewGo.GetComponent<RectTransform>().sizeDelta.y);
        }
    }
}

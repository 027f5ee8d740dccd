/*
 * Shows the user's personal motto either as a label or in an editable field, choosing the mode
 * with SetEdited and falling back to the label whenever the component is enabled. Update refits
 * the active mode each frame. It sizes the text rect to its content, grows the container around it
 * and reports caption plus container height to the layout element. Confirming sanitizes the typed
 * motto into the model, saves it and switches back to the label.
 */
using Prividex.Code.Common.Utils;
using TMPro;
using UnityEngine;

namespace VelroLix.CharacterInfo.About
{
    public class MottoCompound : PersonalDataControllerBase
    {
        [SerializeField] private GameObject _viewGo;
        
        [SerializeField] private GameObject _editGo;

        [SerializeField] private TMP_InputField _inputField;

        [SerializeField] private TextMeshProUGUI _text;

        [SerializeField] private TextMeshProUGUI _inputFieldText;

        [SerializeField] private RectTransform _textRect;

        [SerializeField] private RectTransform _inputFieldRect;

        [SerializeField] private RectTransform _inputFieldTextRect;

        [SerializeField] private RectTransform _textContainerRect;
        
        [SerializeField] private RectTransform _inputFieldContainerRect;

        [SerializeField] private RectTransform _captionTransform;
        
        [SerializeField] private CharacterInfoLayoutElement _element;

        private bool _isEdited;

        /// <summary>
        /// Enabling always resets to label mode, which SetModel then applies.
        /// </summary>
        private void OnEnable() => _isEdited = false;

        internal override void SetModel(UserInfo userInfo)
        {
            base.SetModel(userInfo);
            
            SetEdited(_isEdited);
        }

        /// <summary>
        /// Toggles the two objects oppositely and refreshes only the visible one with the sanitized
        /// motto from the model.
        /// </summary>
        public void SetEdited(bool value)
        {
            _isEdited = value;
            
            _viewGo.SetActive(!value);
            
            _editGo.SetActive(value);

            if (value)
            {
                _inputField.text = InputSanitization.Sanitize(_userInfo.PersonalMotto);
            }
            else
            {
                _text.text = InputSanitization.Sanitize(_userInfo.PersonalMotto);
            }
        }

        /// <summary>
        /// An empty field measures as one font-size line instead of zero.
        /// </summary>
        private void updateEditView()
        {
            #region Hack

            // SetMeshDirty MUST be called to update preferredHeight after input symbol.
            // But at the moment preferredHeight aren't updated at the same frame.
            // So we update it at every frame. All later changes of sizes are happening after this fix
            // and special hack is works.
            var newHeight = string.IsNullOrEmpty(_inputField.text)
                ? _inputField.textComponent.fontSize
                : _inputField.preferredHeight;
            
            #endregion

            #region Setting right heights

            _inputFieldRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
            
            // Field height plus its absolute top offset plus a fixed 34; a 40-unit field with
            // offsetMax.y -10 gives 84.
            var newContainerRectTransformHeight = newHeight + Mathf.Abs(_inputFieldRect.offsetMax.y) + 34f;
            _inputFieldContainerRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newContainerRectTransformHeight);
            
            // Caption and container sizeDelta heights sum to the row height, so this follows the
            // two resizes.
            _element.SetHeight(_captionTransform.sizeDelta.y + _inputFieldContainerRect.sizeDelta.y);

            #endregion

            // Forcing the mesh update now lets next frame's preferredHeight include what was just
            // typed.
            _inputFieldText.ForceMeshUpdate();
        }

        private void updateViewView()
        {
            // Wraps at the rect's current width with no height limit, so the result is the full
            // wrapped height.
            var preferred = _text.GetPreferredValues(_text.text, _textRect.rect.width, float.MaxValue);
            var newHeight = string.IsNullOrEmpty(_text.text) ? _text.fontSize : preferred.y;
            _textRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);

            // The top offset is counted once above and once below: 30 with offsetMax.y -5 gives
            // 40.
            var newContainerRectTransformHeight = newHeight + Mathf.Abs(_textRect.offsetMax.y) * 2;
            _textContainerRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newContainerRectTransformHeight);

            _element.SetHeight(_captionTransform.sizeDelta.y + _textContainerRect.sizeDelta.y);
        }

        public void OnOkClicked()
        {
            // The model gets the sanitized input; SetEdited(false) then refills the label from
            // that stored value.
            _userInfo.PersonalMotto = InputSanitization.Sanitize(_inputField.text);
            
            savePersonalInfo();
            
            SetEdited(false);
        }

        private void Update()
        {
            if (_isEdited)
            {
                updateEditView();
            }
            else
            {
                updateViewView();
            }
        }
    }
}

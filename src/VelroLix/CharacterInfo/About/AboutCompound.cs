/*
 * Shows the user's personal about text either as a read-only label or in an input field, switching
 * with SetEdited and returning to the label whenever the object is enabled. Every frame Update
 * resizes the active mode's text rect and its container to fit the content and reports the
 * resulting height to the layout element. OnOkClicked sanitizes the typed text into the model,
 * saves it and goes back to the label.
 */
using Prividex.Code.Common.Utils;
using TMPro;
using UnityEngine;

namespace VelroLix.CharacterInfo.About
{
    public class AboutCompound : PersonalDataControllerBase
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
        /// Re-enabling always comes back in view mode, which the next SetModel then applies.
        /// </summary>
        private void OnEnable() => _isEdited = false;

        internal override void SetModel(UserInfo userInfo)
        {
            base.SetModel(userInfo);
            
            // SetEdited reads _userInfo, so it runs only after base.SetModel has been given the
            // model.
            SetEdited(_isEdited);
        }

        /// <summary>
        /// The two objects are toggled oppositely, and only the shown one is refilled, sanitized
        /// from the model each time.
        /// </summary>
        public void SetEdited(bool value)
        {
            _isEdited = value;
            
            _viewGo.SetActive(!value);
            
            _editGo.SetActive(value);

            if (value)
            {
                _inputField.text = InputSanitization.Sanitize(_userInfo.PersonalAbout);
            }
            else
            {
                _text.text = InputSanitization.Sanitize(_userInfo.PersonalAbout);
            }
        }

        /// <summary>
        /// Empty input falls back to one font-size line, so the field never collapses to zero
        /// height.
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
            
            // Field height plus its absolute top offset plus a fixed 34; height 60 with
            // offsetMax.y -8 gives 60 + 8 + 34 = 102.
            var newContainerRectTransformHeight = newHeight + Mathf.Abs(_inputFieldRect.offsetMax.y) + 34f;
            _inputFieldContainerRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newContainerRectTransformHeight);
            
            // Sums caption and container sizeDelta heights, so both resizes must come before this
            // line.
            _element.SetHeight(_captionTransform.sizeDelta.y + _inputFieldContainerRect.sizeDelta.y);

            #endregion

            // Regenerates the input mesh now so next frame's preferredHeight includes the latest
            // characters.
            _inputFieldText.ForceMeshUpdate();
        }

        private void updateViewView()
        {
            // Wraps at the rect's current width with unlimited height, giving the full wrapped
            // height.
            var preferred = _text.GetPreferredValues(_text.text, _textRect.rect.width, float.MaxValue);
            var newHeight = string.IsNullOrEmpty(_text.text) ? _text.fontSize : preferred.y;
            _textRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);

            // The absolute top offset is counted twice, as an equal margin above and below; height
            // 48 with offsetMax.y -6 gives 60.
            var newContainerRectTransformHeight = newHeight + Mathf.Abs(_textRect.offsetMax.y) * 2;
            _textContainerRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newContainerRectTransformHeight);
            
            _element.SetHeight(_captionTransform.sizeDelta.y + _textContainerRect.sizeDelta.y);
        }

        /// <summary>
        /// Stores the sanitized input and saves it, then leaves edit mode, which refills the label
        /// from the stored text.
        /// </summary>
        public void OnOkClicked()
        {
            _userInfo.PersonalAbout = InputSanitization.Sanitize(_inputField.text);
            
            savePersonalInfo();
            
            SetEdited(false);
        }

        /// <summary>
        /// Runs every frame, so heights follow typing and width changes without separate events.
        /// </summary>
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

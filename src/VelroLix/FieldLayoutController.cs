/*
 * Lays out a caption-plus-value row once at start. The caption is sized to fit its text, and the
 * edit button, when editable, is placed after it with a margin. The value text's left edge then
 * follows the button or, when the row is not editable, the caption. Alignment and button
 * visibility are set last.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class FieldLayoutController : MonoBehaviour
    {
        [SerializeField] private bool _isEditable;
        [SerializeField] private FieldLayoutControllerTextAlign _align;
        [SerializeField] private TextMeshProUGUI _captionText;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Button _editButton;
        [SerializeField] private RectTransform _editButtonTransform;
        /// <summary>
        /// Отступ между кнопкой редактирования и полем текста
        /// </summary>
        [SerializeField] private int _editButtonMargin = 4;

        private void Start()
        {
            var captionRectTransform = _captionText.GetComponent<RectTransform>();
            var textRectTransform = _text.GetComponent<RectTransform>();

            // Measured with unlimited width so the caption stays on one line; the width is rounded
            // up below.
            var pc = _captionText.GetPreferredValues
            (
                _captionText.text,
                float.MaxValue,
                _captionText.fontSize
            );

            var captionTextWidth = Mathf.CeilToInt(pc.x);

            captionRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, captionTextWidth);

            // Example: caption left edge 10, width 57 and margin 4 put the button at 71; with a
            // 20-wide button the text starts at 71 + 4 + 20 = 95.
            var editButtonPosX = captionRectTransform.offsetMin.x + captionTextWidth + _editButtonMargin;

            if (_isEditable)
            {
                // The width is read before the offsets move and is applied again afterwards, so
                // moving the button keeps its size.
                var editButtonWidth = _editButtonTransform.sizeDelta.x;
                
                _editButtonTransform.offsetMin = new Vector2(editButtonPosX, _editButtonTransform.offsetMin.y);
                _editButtonTransform.offsetMax = new Vector2(editButtonPosX, _editButtonTransform.offsetMax.y);
                _editButtonTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, editButtonWidth);

                textRectTransform.offsetMin = new Vector2(editButtonPosX + _editButtonMargin + editButtonWidth, textRectTransform.offsetMin.y);
            }
            else
                textRectTransform.offsetMin = new Vector2(editButtonPosX, textRectTransform.offsetMin.y);
            
            _text.alignment = _align == FieldLayoutControllerTextAlign.Left ? TextAlignmentOptions.Left : TextAlignmentOptions.Right;

            // The button is hidden when the row is not editable; the layout above already leaves
            // no space for it then.
            _editButton.gameObject.SetActive(_isEditable);
        }
    }
}

/*
 * Declares the input-field contract: text, placeholder, limits, caret, selection, focus and
 * read-only state, layout access and activation calls, plus the enums that describe a field's
 * content kind and line handling.
 */
using UnityEngine;

namespace WebGLSupport
{
    public interface IInputField
    {
        ContentType contentType { get; }
        LineType lineType { get; }
        int fontSize { get; }
        string text { get; set; }
        string placeholder { get; }
        int characterLimit { get; }
        int caretPosition { get; }
        bool isFocused { get; }

        /// <summary>
        /// Selection focus and anchor are both settable, so callers can move either end of the
        /// selection.
        /// </summary>
        int selectionFocusPosition { get; set; }
        int selectionAnchorPosition { get; set; }

        bool ReadOnly { get; }
        bool OnFocusSelectAll { get; }

        RectTransform RectTransform();
        void ActivateInputField();
        void DeactivateInputField();
        void Rebuild();
    }

    public enum ContentType
    {
        Standard,
        Autocorrected,
        IntegerNumber,
        DecimalNumber,
        Alphanumeric,
        Name,
        EmailAddress,
        Password,
        Pin,
        Custom
    }
    
    public enum LineType
    {
        SingleLine,
        MultiLineSubmit,
        MultiLineNewline,
    }
}

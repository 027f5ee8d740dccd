/*
 * Sets the horizontal alignment of a serialized TextMeshPro text field, either by fixed methods or
 * by mapping Unity's TextAlignment.
 */
using System;
using UnityEngine;
using TMPro;

namespace Prividex.Code.Common.Utils
{
    class TextMeshProAlign : MonoBehaviour
    {
        [SerializeField] 
        private TMP_Text textField;
    
        public void AlignHorizontalLeft() => textField.alignment = TextAlignmentOptions.Left;

        public void AlignHorizontalRight() => textField.alignment = TextAlignmentOptions.Right;

        public void AlignHorizontalCenter() => textField.alignment = TextAlignmentOptions.Center;

        public void AlignHorizontal( TextAlignment alignment )
        {
            // Each TextAlignment member maps to its TMP counterpart; any other value, such as an
            // out-of-range cast, throws ArgumentOutOfRangeException.
            textField.alignment = alignment switch
            {
                TextAlignment.Left=>      TextAlignmentOptions.Left,
                TextAlignment.Center=>    TextAlignmentOptions.Center,
                TextAlignment.Right=>     TextAlignmentOptions.Right,
                _=> throw new ArgumentOutOfRangeException(nameof(alignment), alignment, message: null)
            };
        }
    }
}

/*
 * Fills a trade confirmation dialog with its message and binds the execute and close buttons to
 * the caller's callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VelroLix
{
    public class ExecuteTradeDialogWindow : MonoBehaviour
    {
        [SerializeField]
        private Button _executeButton;

        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private TextMeshProUGUI _captionSign;

        [SerializeField]
        private TextMeshProUGUI _text;

        
        public void Show(
                         string text,
                         Action onExecuteCallback,
                         Action onCloseCallback)
        {
            _text.text = text;
            // Listeners are cleared before each bind so a reused dialog does not fire callbacks
            // from an earlier Show; a null close callback leaves that button with no listener.
            _executeButton.onClick.RemoveAllListeners();
            _executeButton.onClick.AddListener(onExecuteCallback.Invoke);
            _closeButton.onClick.RemoveAllListeners();
            if (onCloseCallback != null)
                _closeButton.onClick.AddListener(() => onCloseCallback());
        }
    }
}

/*
 * Shows a result message in a window and rebinds its single button on each Show; without a
 * callback, the button's earlier runtime listeners are removed and none is added.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VelroLix
{
    public class ExecutedTradeWindow : MonoBehaviour
    {
        [SerializeField]
        private Button _button;

        [SerializeField]
        private TextMeshProUGUI _text;

        
        public void Show(string text,
                         Action callback = null)
        {
            _text.text = text;
            _button.onClick.RemoveAllListeners();
            if (callback != null)
                _button.onClick.AddListener(() => callback());
        }
    }
}

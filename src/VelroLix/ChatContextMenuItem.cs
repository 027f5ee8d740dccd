/*
 * One clickable menu entry. Initialize sets its caption and replaces any earlier click listeners
 * with the given callback; Deinitialize clears both so a pooled instance can be reused.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace VelroLix
{
    public class ChatContextMenuItem : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Button  _button;

        public void Initialize(string caption, Action callback)
        {
            _text.text = caption;
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(callback.Invoke);
        }

        public void Deinitialize()
        {
            _button.onClick.RemoveAllListeners();
            _text.text = null;
        }
        
    }
}

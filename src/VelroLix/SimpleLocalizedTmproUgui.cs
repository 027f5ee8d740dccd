/*
 * Sets a TextMeshPro text, once in Start, to the localized string for _key, optionally
 * upper-cased. If no text is assigned, it uses a TextMeshProUGUI on the same object, and it does
 * nothing if there is none.
 */
using System;
using Prividex.Scripts.Extensions;
using TMPro;
using UnityEngine;

namespace VelroLix
{
    public class SimpleLocalizedTMProUGUI : MonoBehaviour
    {
        [SerializeField]
        private ConvergenceConnectorValue _convergence;
        [SerializeField][Tooltip("Ключ в xml'ке локализации")]
        private string _key;
        [SerializeField][Tooltip("Можно не заполнять, тогда он возьмет первый такой компонент на объекте")]
        private TextMeshProUGUI _text;
        [SerializeField]
        private bool _toUpper;

        private void Start()
        {
            if (_text == null)
                _text = GetComponent<TextMeshProUGUI>();
            
            if (_text == null)
                return;

            var localizedString = _convergence.GetLocalizedString(_key);
            // ToUpper without arguments uses the current culture's casing rules.
            if (_toUpper)
                localizedString = localizedString.ToUpper();
            
            _text.text = localizedString;
        }
    }
}

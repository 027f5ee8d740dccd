/*
 * Edits an integer through up and down buttons and a text field, all going through the Value
 * setter so every change is clamped; the reactive value is echoed back into the field as text and
 * exposed to other code through ReactiveValue.
 */
using System;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VelroLix
{
    public class IntegerWheel : MonoBehaviour, IDeselectHandler
    {
        [SerializeField]
        private Button _upButton;

        [SerializeField]
        private Button _downButton;

        [SerializeField]
        private TextMeshProUGUI _text;

        [SerializeField]
        private TMP_InputField _inputField;

        [SerializeField]
        private bool _noNegative = true;

        [SerializeField]
        private int _minAllowedValue = int.MinValue;

        [SerializeField]
        private int _maxAllowedValue = int.MaxValue;

        [SerializeField]
        private IntReactiveProperty _value;
        public IObservable<Int32> ReactiveValue => _value;

        private IDisposable _upCT = null;
        private IDisposable _downCT = null;
        private IDisposable _valueCT = null;
        private IDisposable _focusCT = null;

        public int Value
        {
            get => _value.Value;
            set
            {
                // Clamps to the configured range, then to zero or more when negatives are barred;
                // e.g. with range -5..10 and _noNegative set, -3 becomes 0 and 15 becomes 10.
                var tmp = Mathf.Clamp(value, _minAllowedValue, _maxAllowedValue);
                if (_noNegative)
                    tmp = Mathf.Clamp(tmp, 0, _maxAllowedValue);
                // Skipping equal values ends a loop: writing the value rewrites the field text,
                // which calls onValueChanged and sets Value again.
                if (_value.Value != tmp)
                    _value.Value = tmp;
            }
        }

        void Start()
        {
            if (_upCT == null)
                _upCT = _upButton.OnClickAsObservable().Subscribe(_ => Value++);
            
            if (_downCT == null)
                _downCT = _downButton.OnClickAsObservable().Subscribe(_ => Value--);

            if (_valueCT == null)
                _valueCT = _value.Subscribe(_ => _inputField.text = _value.Value.ToString());

            _inputField.onValueChanged.AddListener(onValueChanged);
        }

        void OnEnable()
        {
            if (_focusCT == null)
                _focusCT = _inputField.ObserveEveryValueChanged(i => i.isFocused)
                                      .Where(f => !f)
                                      .Subscribe(_ => {
                                          if (string.IsNullOrEmpty(_inputField.text))
                                              _inputField.text = "0";
                                      });
        }

        void OnDisable()
        {
            // The focus watch lives only while the object is enabled, unlike the button and value
            // subscriptions, which are made once in Start and freed in OnDestroy.
            _focusCT?.Dispose();
            _focusCT = null;
        }

        void onValueChanged(string newValue)
        {
            // Empty text means 0 and unparseable text such as a lone "-" is ignored; if Value is
            // already 0 nothing is emitted, so an emptied field stays empty until focus loss
            // refills it.
            if (string.IsNullOrEmpty(newValue))
            {
                Value = 0;
            }
            else
            {
                int tmp = 0;
                if (int.TryParse(newValue, out tmp))
                    Value = tmp;
            }
        }

        void OnDestroy()
        {
            _upCT?.Dispose();
            _downCT?.Dispose();
            _valueCT?.Dispose();
            _upCT = null;
            _downCT = null;
            _valueCT = null;
        }

        public void OnDeselect(BaseEventData eventData)
        {
        }
    }
}

/*
 * A button that shows a bonus value. Clicks are forwarded through OnClicked with the button
 * itself, so a single handler can tell buttons apart. SetActive only swaps between the active and
 * inactive sprites; it does not change the GameObject's active state.
 */
using System;
using ZenbeRix.Common.Universal;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public class PayBonusesSummButton : MonoBehaviour
    {
        [SerializeField]
        private Button _button;
        [SerializeField]
        private TextMeshProUGUI _label;

        [SerializeField]
        private Sprite _activeSprites;
        [SerializeField]
        private Sprite _inactiveSprites;

        public Action<PayBonusesSummButton> OnClicked { get; set; }

        private Bonus _model;
        public Bonus Model
        {
            get => _model;
            set
            {
                _model = value;
                // Model must be non-null, and only its Value is displayed.
                _label.text = _model.Value.ToString();
            }
        }

        private void Start()
        {
            _button.onClick.AddListener(OnButtonClicked);
        }

        public void SetActive(bool value)
        {
            _button.image.sprite = value ? _activeSprites : _inactiveSprites;
        }

        private void OnButtonClicked()
        {
            OnClicked?.Invoke(this);
        }
    }
}

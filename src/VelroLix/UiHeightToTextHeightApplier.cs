/*
 * Sets a RectTransform's height to fit the text's preferred height at the target's current width,
 * plus an extra amount, rounded up. This runs on Awake, on Start or on both, as the flags choose,
 * and whenever Apply is called.
 */
using TMPro;
using UnityEngine;

namespace VelroLix
{
    public class UiHeightToTextHeightApplier : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private RectTransform _targetTransform;
        [SerializeField] private float _addition;
        [SerializeField] private bool _onAwake;
        [SerializeField] private bool _onStart;

        private void Awake()
        {
            if (_onAwake) Apply();
        }

        private void Start()
        {
            if (_onStart) Apply();
        }

        public void Apply()
        {
            var size = _text.GetPreferredValues(_text.text, _targetTransform.rect.width, float.MaxValue);
            // The width stays unchanged. For example, a preferred height of 41.3 plus 8 gives 50.
            _targetTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.CeilToInt(size.y + _addition));
        }
    }
}

/*
 * Shows a hint panel with a title, a parsed body and a time text, and fades the CanvasGroup alpha
 * in while shown and out after Hide. Update sets the interpolator's target every frame and
 * advances it, and the interpolator's update callback writes alpha.
 */
using UnityEngine;
using com.rensavik.Unity.Converged;
using TMPro;
using VelroLix.Common;
using VelroLix.Markup;

namespace VelroLix.TempEffects
{
    public class HintCompound : ConvergedMonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _titleText;
        [SerializeField]
        private TextMeshProUGUI _bodyText;
        [SerializeField]
        private TextMeshProUGUI _timeText;
        [SerializeField]
        private CanvasGroup _canvasGroup;

        private ValueInterpolator _interpolator;
        private bool _isShowed;

        protected override void Awake()
        {
            base.Awake();
            // Starts at 0 and moves at 5 units per second.
            _interpolator = new ValueInterpolator(0f);
            _interpolator.UnitsPerSecond = 5f;
            _interpolator.OnValueUpdate += (float value) => _canvasGroup.alpha = value;
        }

        private void Start()
        {
            // Forces the panel invisible before the first Update runs.
            _canvasGroup.alpha = 0f;
        }

        public void Show(string title, string body, string time)
        {
            Run();
            // Only the body goes through the markup parser, while the title and time are shown as
            // given.
            body = MarkupTextParser.ParseMessage(body, false, null, null);
            _titleText.text = title;
            _timeText.text = time;
            _bodyText.text = body;
            _isShowed = true;
        }

        public void Hide()
        {
            // Only the flag is cleared, so the texts stay visible while the panel fades out.
            _isShowed = false;
        }

        private void Update()
        {
            _interpolator.SetTargetValue(_isShowed ? 1f : 0f);
            _interpolator.Update();
        }
    }
}

/*
 * Holds the inspector references for one rating row. These are its rect, whose height sizes the
 * rating list; a background image toggled to stripe the rows; the four value labels; the two nick
 * colors for clan members and others; and the info button with its hint.
 */
using Prividex.Code.Modules.UI.SimpleHint.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.IslandBuilder.Scripts.RatingTab
{
    public class IslandBuilderUserItemBindings : MonoBehaviour
    {
        [SerializeField] private RectTransform _selfRectTransform;

        /// <summary>
        /// Striping works by enabling or disabling this image.
        /// </summary>
        [SerializeField] private Image _background;
        
        [SerializeField] private TextMeshProUGUI _placeLabel;
        [SerializeField] private TextMeshProUGUI _nickLabel;
        [SerializeField] private TextMeshProUGUI _currentMonthValueLabel;
        [SerializeField] private TextMeshProUGUI _totalTimeValueLabel;
        [SerializeField] private Color32 _inClanColor;
        [SerializeField] private Color32 _notInClanColor;

        [SerializeField] private Button _infoButton;
        /// <summary>
        /// Receives its localized hint text when the row starts.
        /// </summary>
        [SerializeField] private AbstractSimpleHintInvoker _infoButtonHint;
        
        
        public RectTransform SelfRectTransform => _selfRectTransform;
        
        public Image Background => _background;
        
        public TextMeshProUGUI PlaceLabel => _placeLabel;
        public TextMeshProUGUI NickLabel => _nickLabel;
        public TextMeshProUGUI CurrentMonthValueLabel => _currentMonthValueLabel;
        public TextMeshProUGUI TotalTimeValueLabel => _totalTimeValueLabel;
        public Color32 InClanColor => _inClanColor;
        public Color32 NotInClanColor => _notInClanColor;
        
        public Button InfoButton => _infoButton;
        public AbstractSimpleHintInvoker InfoButtonHint => _infoButtonHint;
    }
}

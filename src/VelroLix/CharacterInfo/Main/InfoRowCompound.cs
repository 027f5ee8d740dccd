/*
 * Lays out one labelled row. SetData writes the value text and colour, sizes the caption to its
 * text and places the value after it with padding. It clips the value at a maximum width and, if
 * an icon path is given, loads the icon from the main host and places it after the value. When the
 * value was clipped, ShowHint and HideHint open and close a hint carrying the full text; otherwise
 * they do nothing. Any hint is also closed when the row is destroyed.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.UI.Hints;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.CharacterInfo.Main
{
    public class InfoRowCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _captionText;
        [SerializeField] private RectTransform _captionTextRect;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private RectTransform _textRect;
        [SerializeField] private Image _icon;
        [SerializeField] private RectTransform _iconRect;
        [SerializeField] private Color _emptyColor;
        [SerializeField] private float _padding = 4;
        [SerializeField] private float _maxWidth = 256;

        /// <summary>
        /// Fetched on every SetData call; until the first one, the hint calls do nothing.
        /// </summary>
        private ISimpleHintManager _hintsManager;

        /// <summary>
        /// Set by SetData when the value text was clipped to _maxWidth.
        /// </summary>
        private bool _needToShowHint;
        
        public void ShowHint()
        {
            if (!_needToShowHint) return;
            _hintsManager?.ShowHint(_text.text);
        }

        protected override void OnDestroy()
        {
            _hintsManager?.CloseHint();
        }

        public void HideHint()
        {
            if (!_needToShowHint) return;
            _hintsManager?.CloseHint();
        }
        
        public void SetData(string text, Color textColor, bool isEmpty = false, string icon = null)
        {
            Run();
            _hintsManager = Convergence.Ask<ISimpleHintManager>();
            _text.text = text;
            _text.color = textColor;
            // An empty row shows a dash and paints both the caption and the value in _emptyColor.
            if (isEmpty)
            {
                _text.text = "-";
                _captionText.color = _emptyColor;
                _text.color = _emptyColor;
            }
            // Preferred sizes are measured with unbounded limits, which gives the single-line
            // width of each text.
            var captionTextSize = _captionText.GetPreferredValues(_captionText.text, float.MaxValue, float.MaxValue);
            _captionTextRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, captionTextSize.x);
            
            var textSize = _text.GetPreferredValues(_text.text, float.MaxValue, float.MaxValue);

            // The value starts after the caption's left offset, its width and the padding. For
            // example, a caption at 0 that is 60 wide, with padding 4, puts the value at 64.
            _textRect.offsetMin = new Vector2(_captionTextRect.offsetMin.x + captionTextSize.x + _padding, _textRect.offsetMin.y);
            _textRect.offsetMax = new Vector2(_captionTextRect.offsetMax.x + captionTextSize.x + _padding, _textRect.offsetMax.y);
            _textRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, textSize.x);
            var fullSize = _textRect.offsetMin.x + _textRect.sizeDelta.x;
            // The right edge is the left offset plus the width. With the value at 64 and 220 wide,
            // 284 > 256, so the value is cut to 192 wide and the hint is enabled.
            if (fullSize > _maxWidth)
            {
                _textRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _maxWidth - _textRect.offsetMin.x);
                _needToShowHint = true;
            }
            else _needToShowHint = false;

            // The icon is hidden until the new one loads, so no icon from an earlier call stays
            // visible.
            _icon.enabled = false;
            if (!string.IsNullOrEmpty(icon))
            {
                var textureProvider = Convergence.Ask<ITextureProvider>();
                var gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();
                var hostNameProvider = Convergence.Ask<IMainHostNameProvider>();
                var path = hostNameProvider.GetMainHostUrl() + icon;
                
                textureProvider.GetRemoteTextureAsync(path,
                    texture =>
                    {
                        // Unity's null check turns true once the object is destroyed, so a texture
                        // that arrives late is dropped.
                        if (gameObject == null) return;
                        var sprite = Sprite.Create(texture,
                            new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), Vector2.one * 0.5f,
                            1f);

                        _icon.sprite = sprite;
                        // The icon is placed after the value's unclipped preferred width plus the
                        // padding, and it takes the sprite's pixel size.
                        _iconRect.offsetMin = new Vector2(_textRect.offsetMin.x + textSize.x + _padding, _iconRect.offsetMin.y);
                        _iconRect.offsetMax = new Vector2(_textRect.offsetMin.x + textSize.x + _padding, _iconRect.offsetMax.y);
                        _iconRect.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
                        _icon.enabled = true;
                    }, false);
            }
        }
    }
}

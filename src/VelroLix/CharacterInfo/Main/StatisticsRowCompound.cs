/*
 * Lays out one statistic row: a name label sized to its text, then the value, with an optional
 * remote icon between them. SetModel places the value right after the label. If the stat has an
 * image path, the value moves past the icon once it loads.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.CharacterInfo.Main
{
    public class StatisticsRowCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private float _padding = 4;
        
        [SerializeField] private Image _image;

        [SerializeField] private RectTransform _textAfterImage;
        
        [SerializeField] private TextMeshProUGUI _nameText;

        public TextMeshProUGUI NameText => _nameText;

        [SerializeField] private TextMeshProUGUI _valueText;

        public TextMeshProUGUI ValueText => _valueText;

        private Stat _stat;

        internal virtual void SetModel(Stat stat)
        {
            _stat = stat;
            
            // The icon stays hidden until its texture arrives, so rows without an image path never
            // show it.
            _image.enabled = false;

            var nameTextRect = _nameText.GetComponent<RectTransform>();
            var text = stat.Name + ":";
            _nameText.text = text;
            // Unlimited width and height measure the label on one line; its rect is then set to
            // exactly that width.
            var nameTextSize = _nameText.GetPreferredValues(text, float.MaxValue, float.MaxValue);
            nameTextRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, nameTextSize.x);
            
            _valueText.text = stat.Value;

            // The value starts after the label plus padding: label offsetMin.x 0, width 50 and
            // padding 4 put it at 54.
            _textAfterImage.offsetMin = new Vector2(nameTextRect.offsetMin.x + nameTextSize.x + _padding, _textAfterImage.offsetMin.y);

            if (!string.IsNullOrEmpty(stat.Image))
            {
                Run();

                var textureProvider = Convergence.Ask<ITextureProvider>();
                var gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();
                var mainHostNameProvider = Convergence.Ask<IMainHostNameProvider>();
                var url = mainHostNameProvider.GetMainHostUrl() + _stat.Image;
                textureProvider.GetRemoteTextureAsync(url, texture =>
                {
                    // Skips the layout if the row was destroyed before the texture arrived.
                    if (this == null || gameObject == null)
                        return;

                    var sprite = Sprite.Create(texture, new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), UnityEngine.Vector2.one * 0.5f, 1f);
                    _image.sprite = sprite;
                    var imageTransform = _image.GetComponent<RectTransform>();
                    // The icon takes the slot the value had; equal offsets collapse the rect
                    // before sizeDelta gives it the sprite's pixel size.
                    imageTransform.offsetMin = new Vector2(nameTextRect.offsetMin.x + nameTextSize.x + _padding, -2);
                    imageTransform.offsetMax = imageTransform.offsetMin;
                    imageTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);

                    var prevTextMinOffsetY = _textAfterImage.sizeDelta;
                    // The value shifts past the icon: 54 plus a 16-pixel icon plus 4 padding gives
                    // 74.
                    _textAfterImage.offsetMin = new Vector2(imageTransform.offsetMin.x + sprite.rect.width + _padding, _textAfterImage.offsetMin.y);
                    
                    _image.enabled = true;
                });
            }
        }
    }
}

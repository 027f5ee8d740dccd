/*
 * Fills one price line of a medal hint. _isDiscount and _isCrystalsOnly set which case the
 * instance covers: discounted or full price, and crystals only or crystals plus art. SetModel
 * hides the line and reports zero height unless the medal fits that case. Otherwise it writes the
 * prices, sizes each price label to its text, loads the art icon once per ArtData and applies it,
 * and lets SimpleHorizontalLayoutView arrange the pieces and return the size.
 */
using Prividex.Code.Common.Interfaces.GameModel;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VelroLix.Rewards.MedalHint.Layout.Interfaces;
using VelroLix.Markup;

namespace VelroLix.Rewards.MedalHint.Layout
{
    public class HintCostLineView : ConvergedMonoBehaviour, IHintLayoutView
    {
        [SerializeField]
        TextMeshProUGUI _crystalsOldCostText;
        [SerializeField]
        RectTransform _crystalsOldRectTransform;
        [SerializeField]
        TextMeshProUGUI _namedOldCostText;
        [SerializeField]
        RectTransform _namedOldRectTransform;
        [SerializeField]
        TextMeshProUGUI _crystalsNewCostText;
        [SerializeField]
        RectTransform _crystalsNewRectTransform;
        [SerializeField]
        TextMeshProUGUI _namedNewCostText;
        [SerializeField]
        RectTransform _namedNewRectTransform;
        [SerializeField]
        Image _artImage;
        [SerializeField]
        Image _artImageSale;
        [SerializeField]
        RectTransform _selfRectTransform;
        [SerializeField]
        SimpleHorizontalLayoutView _simpleHorizontalHintLayoutView;
        [SerializeField]
        RectTransform _crystalsCrossRectTransform;
        [SerializeField]
        RectTransform _namedCrossRectTransform;
        [SerializeField]
        bool _isDiscount;
        [SerializeField]
        bool _isCrystalsOnly;

        public Vector2 SetModel(Medal medal, bool readOnly)
        {
            // Deactivated first so that each early return below leaves the line hidden.
            gameObject.SetActive(false);
            // Example: Price 100, PriceWithDiscount 80 and ArtData null pass only the line with
            // _isDiscount true and _isCrystalsOnly true.
            if (!medal.CanBeBought || readOnly || medal.HasPassed)
                return new Vector2(_selfRectTransform.rect.width, 0);
            else if (!_isDiscount && (medal.PriceWithDiscount < medal.Price))
                return new Vector2(_selfRectTransform.rect.width, 0);
            else if (_isDiscount && (medal.PriceWithDiscount >= medal.Price))
                return new Vector2(_selfRectTransform.rect.width, 0);
            else if (_isCrystalsOnly && medal.ArtData != null)
                return new Vector2(_selfRectTransform.rect.width, 0);
            else if (!_isCrystalsOnly && medal.ArtData == null)
                return new Vector2(_selfRectTransform.rect.width, 0);

            gameObject.SetActive(true);
            _simpleHorizontalHintLayoutView.CheckInitialState();

            //crystall
            TextMeshProUGUI costText;
            RectTransform rectTransform;

            costText = _crystalsNewCostText;
            rectTransform = _crystalsNewRectTransform;

            // Permanent medals show PriceWithDiscount in the new-price label, other medals show
            // Price.
            var crystallCost = CalculateCost(medal.IsPermanent ? medal.PriceWithDiscount : medal.Price, costText, rectTransform);


            //ART
            if (!_isCrystalsOnly) {

                var artCost = CalculateCost(medal.IsPermanent ? medal.ArtData.PriceWithDiscount : medal.ArtData.Price, _namedNewCostText, _namedNewRectTransform);
                // A cached icon is applied at once, with no request.
                if (medal.ArtData.Icon != null)
                            SetImage(medal.ArtData.Icon);
                else
                {
                    if (!medal.ArtData.IconUnderway)
                    {
                        // The flag is set before the request starts, so other lines showing the
                        // same medal subscribe below and do not download it again.
                        medal.ArtData.IconUnderway = true;
                        var textureProvider = Convergence.Ask<ITextureProvider>();
                        var gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();

                        // The URL is a plain concatenation of the game model's FilesLink and the
                        // art's IcontUrl.
                        var imageUrl = gameModel.FilesLink + medal.ArtData.IcontUrl;

                        textureProvider.GetRemoteTextureAsync(imageUrl, (image) =>
                        {
                            if (medal == null)
                                return;

                            // The sprite covers the whole texture, has a centered pivot and uses
                            // one pixel per unit.
                            var sprite = Sprite.Create(image, new Rect(Vector2.zero, new Vector2(image.width, image.height)), Vector2.one * 0.5f, 1, 0u);
                            medal.ArtData.IconUnderway = false;
                            medal.ArtData.Icon = sprite;
                            SetImage(sprite);
                        }, false);
                    }
                    else
                    {
                        // This line receives the icon through OnIconLoaded instead of making its
                        // own request.
                        medal.ArtData.OnIconLoaded += SetImage;
                    }
                }
            }

            //discount
            if (_isDiscount)
            {
                var width = CalculateCost(medal.Price, _crystalsOldCostText, _crystalsOldRectTransform);
                // The strike-through is made a fixed margin wider than the measured old price.
                _crystalsCrossRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + 14);

                if (!_isCrystalsOnly)
                {
                    var s = CalculateCost(medal.ArtData.Price, _namedOldCostText, _namedOldRectTransform);
                    _namedCrossRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, s + 18);
                }
            }

            return _simpleHorizontalHintLayoutView.SetEverythingOnPlace();

            void SetImage(Sprite sprite)
            {
                // Does nothing when the art image is not assigned, or when a discount line has no
                // sale image.
                if (_artImage == null || (_isDiscount && _artImageSale == null))
                    return;

                _artImage.sprite = sprite;
                // A white tint shows the sprite in its own colors.
                _artImage.color = Color.white;

                if (_isDiscount)
                {
                    _artImageSale.sprite = sprite;
                    _artImageSale.color = Color.white;
                }
            }
        }

        /// <summary>
        /// Writes the price with ToString and widens the label's rect to the rounded-up preferred
        /// width, but returns the unrounded width, for example 41.3 gives a rect of 42 and returns
        /// 41.3.
        /// </summary>
        static float CalculateCost(float price, TextMeshProUGUI tmText, RectTransform rectTransform)
        {
            var priceString = price.ToString();
            var size = tmText.GetPreferredValues(priceString);
            tmText.text = priceString;

            float newSize = (float) Mathf.CeilToInt(size.x);

            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newSize);
            return size.x;
        }
    }
}

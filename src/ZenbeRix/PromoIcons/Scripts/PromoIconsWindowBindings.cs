using Prividex.Code.Common.UI;
using UnityEngine;

namespace ZenbeRix.PromoIcons.Scripts {
  /// <summary>
  /// The promo icons panel's references: the panel and its parent, the top right panel it is laid out under (with
  /// its scaler), the content for the icons shown on top, the shared row for the others, and the icon cloned for each.
  /// </summary>
  public class PromoIconsWindowBindings : MonoBehaviour {
    [SerializeField] private RectTransform _parentRectTransform;
    [SerializeField] private RectTransform _rectTransform;
    [SerializeField] private Transform _viewTransform;
    [SerializeField] private RectTransform _topRightRectTransform;
    [SerializeField] private UIScalerPlatformDependent _topRightScaler;
    [SerializeField] private RectTransform _mainContent;
    [SerializeField] private PromoIconsRowController _commonRow;
    [SerializeField] private PromoIconsItemController _itemPrototype;

    public RectTransform ParentRectTransform => _parentRectTransform;
    public RectTransform RectTransform => _rectTransform;
    public Transform ViewTransform => _viewTransform;
    public RectTransform TopRightRectTransform => _topRightRectTransform;
    public UIScalerPlatformDependent TopRightScaler => _topRightScaler;
    public RectTransform MainContent => _mainContent;
    public PromoIconsRowController CommonRow => _commonRow;
    public PromoIconsItemController ItemPrototype => _itemPrototype;
  }
}

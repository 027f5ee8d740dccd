using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.PromoIcons.Scripts {
  /// <summary>
  /// The row that holds the icons not shown on top; its background shows only when it holds more than one.
  /// </summary>
  public class PromoIconsRowController : MonoBehaviour {
    [SerializeField] private RectTransform _content;
    [SerializeField] private Image _background;

    public RectTransform Content => _content;

    public void UpdateView(int count) {
      _background.enabled = count > 1;
    }
  }
}

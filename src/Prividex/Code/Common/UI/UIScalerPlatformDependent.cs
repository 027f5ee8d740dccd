using System;
using UnityEngine;

namespace Prividex.Code.Common.UI
{
    /// <summary>
    /// Fits a window to the screen: scales its transform so a view of the reference size fits (never above 1), and
    /// centres it or leaves its position, as set; then tells its listeners, so the panels laid out under it (the
    /// temporary effects, the promo icons) fit themselves again.
    /// </summary>
    public class UIScalerPlatformDependent : MonoBehaviour
    {
        [SerializeField] private Vector2Int referenceSize = new Vector2Int(680, 370);
        [SerializeField] private bool center = true;

        public event Action OnDone;

        public void SetReferenceSize(Vector2Int size)
        {
            referenceSize = size;
            Apply();
        }

        public void SetCenter(bool value)
        {
            center = value;
            Apply();
        }

        private void Apply()
        {
            float scale = Mathf.Min(1f, Mathf.Min((float)Screen.width / referenceSize.x, (float)Screen.height / referenceSize.y));
            transform.localScale = new Vector3(scale, scale, 1f);
            if (center && transform is RectTransform rectTransform)
                rectTransform.anchoredPosition = Vector2.zero;
            OnDone?.Invoke();
        }
    }
}

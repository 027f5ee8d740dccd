/*
 * Turns a highlight overlay on and fits its cutout rectangle to a given world-space center and
 * size, and can turn the overlay off again.
 */
using UnityEngine;

namespace Prividex.Code.Common.UI.TutorialHighlight
{
    public class TutorialHighlight : MonoBehaviour
    {
        [SerializeField] private GameObject root;

        [SerializeField] private RectTransform cutout;

        public void ApplyHighlight(Vector3 center, Vector2 size)
        {
            // Centered anchors and pivot make the parent-local point the cutout's middle, and the
            // existing z is kept.
            center = cutout.parent.transform.InverseTransformPoint(center);
            root.SetActive(true);
            cutout.anchorMin = cutout.anchorMax = cutout.pivot = new Vector2(0.5f, 0.5f);
            cutout.localPosition = new Vector3(center.x, center.y, cutout.localPosition.z);
            cutout.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            cutout.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }

        public void RemoveHighlight()
        {
            root.SetActive(false);
        }
    }
}

/*
 * At start, stacks the item children of a dropdown list and sizes each row to its text. The
 * container's height is then set to the total of all rows.
 */
using TMPro;
using UnityEngine;

namespace VelroLix
{
    public class DropdownItemsListArranger : MonoBehaviour
    {
        [SerializeField] private float _addition;
        void Start()
        {
            var shift = 0f;
            // Runs from the last child down to index 1; child 0 is left untouched, and the last
            // child gets the smallest shift.
            for (int i = transform.childCount - 1; i > 0; i--)
            {
                var o = transform.GetChild(i).gameObject;
                var rectTransform = o.GetComponent<RectTransform>();
                var textMeshProUGUI = o.GetComponentInChildren<TextMeshProUGUI>();
                var textRectTransform = textMeshProUGUI.GetComponentInChildren<RectTransform>();
                
                // Preferred height is measured at the text's current width plus 2, with unlimited
                // height.
                var preferredValues = textMeshProUGUI.GetPreferredValues
                (
                    textMeshProUGUI.text,
                    textRectTransform.rect.width + 2,
                    float.MaxValue
                );

                float addition = preferredValues.y + _addition;
                // A height under 1 (e.g. empty text) uses 14 instead, so with _addition 4 such a
                // row is 18 tall.
                if (preferredValues.y < 1f)
                    addition = 14f + _addition;
                // Equal offsets only position the row at the running shift plus half its height;
                // the next line sets its height, rounded up.
                rectTransform.offsetMin = new Vector2(0, shift + 0.5f * addition);
                rectTransform.offsetMax = new Vector2(0, shift + 0.5f * addition);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.CeilToInt(addition));
                
                shift += addition;
            }
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, shift);
        }
    }
}

/*
 * Lays out the active tab buttons from left to right, each overlapping the one before, at Start
 * and again every frame. Buttons whose object is inactive take no space.
 */
using UnityEngine;

namespace VelroLix
{
    public class TabButtonsPositioner : MonoBehaviour
    {
        [SerializeField] private RectTransform[] _buttonsOrdered;
        [Tooltip("То, насколько баттоны залезают друг на друга."), SerializeField] private float _buttonsIntersection = 14;

        private void Start() => arrange();
        private void Update() => arrange();

        private void arrange()
        {
            // Starting at x = 6, each button's left edge moves to the running x, and x then grows
            // by width minus overlap. For example, widths 100 and 80 with overlap 14 place the
            // buttons at 6 and 92.
            var currentX = 6f;

            for (int i = 0; i < _buttonsOrdered.Length; i++)
            {
                var button = _buttonsOrdered[i];

                if (!button.gameObject.activeSelf)
                    continue;
                
                var size = button.sizeDelta;
                
                button.offsetMin = new Vector2(currentX, button.offsetMin.y);
                button.offsetMax = new Vector2(currentX, button.offsetMax.y);
                
                // Writing both offsets changes the size, so the saved sizeDelta is restored to
                // keep each button's width.
                button.sizeDelta = size;
                
                currentX += size.x - _buttonsIntersection;
            }
        }
    }
}

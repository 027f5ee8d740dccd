/*
 * Scene harness that sets up a Layout over a RectTransform frame and adds colored images that
 * mirror static or dynamic elements built from the inspector rects. Each image is moved by its
 * element's Rects stream, so it appears in place only after the layout's next LateUpdate
 * recalculation. OnDestroy tears the layout down.
 */
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class LayoutTest1 : MonoBehaviour
    {
        [SerializeField] private Layout _layout;
        [SerializeField] private RectTransform _frame;
        [SerializeField] private Rect _rectStatic;
        [SerializeField] private Rect _rectDyncamic;

        private void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            // The frame rect is centered at zero with the frame's size, and the frame also serves
            // as the parent for the wall debug images.
            _layout.Initialize(new Rect(Vector2.zero, _frame.rect.size), _frame);
        }

        public void AddStatic()
        {
            var color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
            var go = new GameObject("Static " + _rectStatic.ToString());
            var rt = go.AddComponent<RectTransform>();
            rt.SetParent(_frame);
            var elem = _layout.AddObject(_rectStatic, LayoutElementType.Static);
            // A freshly added RectTransform is anchored and pivoted at its parent's center, so
            // assigning the rect's center to anchoredPosition matches the layout's centered
            // coordinates.
            elem.Rects.Subscribe(rect =>
            {
                rt.anchoredPosition = rect.position;
                rt.sizeDelta = rect.size;
            });
            var img = go.AddComponent<UnityEngine.UI.Image>();
            img.color = color;
        }
        
        public void AddDynamic()
        {
            var color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
            var go = new GameObject("Dynamic " + _rectDyncamic.ToString());
            var rt = go.AddComponent<RectTransform>();
            rt.SetParent(_frame);
            var elem = _layout.AddObject(_rectDyncamic, LayoutElementType.Dynamic);
            // For a dynamic element, the stream carries the pushed-out rect, not _rectDyncamic as
            // entered.
            elem.Rects.Subscribe(rect =>
            {
                rt.anchoredPosition = rect.position;
                rt.sizeDelta = rect.size;
            });
            var img = go.AddComponent<UnityEngine.UI.Image>();
            img.color = color;
        }

        private void TestIntersection()
        {
            var color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
            var go = new GameObject();
            var rt = go.AddComponent<RectTransform>();
            rt.SetParent(_frame);
            // Adds the overlap of the two inspector rects as a static element, so what
            // GetIntersectionWithCentric returns can be viewed.
            var elem = _layout.AddObject(_rectStatic.GetIntersectionWithCentric(_rectDyncamic), LayoutElementType.Static);
            elem.Rects.Subscribe(rect =>
            {
                rt.anchoredPosition = rect.position;
                rt.sizeDelta = rect.size;
            });
            var img = go.AddComponent<UnityEngine.UI.Image>();
            img.color = color;
        }

        private void OnDestroy()
        {
            _layout.Deinitialize();
        }
    }
}

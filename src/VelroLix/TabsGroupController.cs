/*
 * Stacks tabs so that each one is drawn above the tabs to its right, then brings the clicked tab
 * above all of them. For example, three tabs get target indices 2, 1, 0 before the clicked one
 * moves last. Start clicks the leftmost tab.
 */
using UnityEngine;

namespace VelroLix
{
    public class TabsGroupController : MonoBehaviour
    {
        [SerializeField] private RectTransform[] _tabsOrderedFromLeftToRight;

        private void Start() => OnClick(_tabsOrderedFromLeftToRight[0]);

        public void OnClick(RectTransform tabRect)
        {
            for (int i = 0; i < _tabsOrderedFromLeftToRight.Length; i++)
                _tabsOrderedFromLeftToRight[i].SetSiblingIndex(_tabsOrderedFromLeftToRight.Length - i - 1);
            
            tabRect.SetAsLastSibling();
        }
    }
}

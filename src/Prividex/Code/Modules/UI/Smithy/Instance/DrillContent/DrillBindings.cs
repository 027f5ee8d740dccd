/*
 * Holds inspector-assigned references for a drill view: the tab prefab, the tab and item
 * containers, the scroll rect, scrollbar and viewport of the items area, the tab layout and the
 * tab group. Each one is exposed through a read-only internal property, so other code can use
 * these objects without being able to reassign them.
 */
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Smithy.Instance.DrillContent
{
    internal class DrillBindings : MonoBehaviour
    {
        [SerializeField] private GameObject tabPrefab;
        [SerializeField] private GameObject tabsContainer;
        [SerializeField] private GameObject itemsContainer;
        [SerializeField] private ScrollRect itemsContainerScrollRect;
        [SerializeField] private Scrollbar itemsContainerScrollBar;
        [SerializeField] private RectTransform itemsViewport;
        [SerializeField] private MyLayoutGroup tabsLayout;
        [SerializeField] private TabGroup tabGroup;


        /// <summary>
        /// Each property returns the serialized reference itself, so callers act on the same
        /// components as the scene, and they get null when the inspector slot is left empty.
        /// </summary>
        internal GameObject TabPrefab => tabPrefab;
        internal GameObject TabsContainer => tabsContainer;
        internal GameObject ItemsContainer => itemsContainer;
        internal ScrollRect ItemsContainerScrollRect => itemsContainerScrollRect;
        internal Scrollbar ItemsContainerScrollBar => itemsContainerScrollBar;
        internal RectTransform ItemsViewport => itemsViewport;
        internal MyLayoutGroup TabsLayout => tabsLayout;
        internal TabGroup TabGroup => tabGroup;
    }
}

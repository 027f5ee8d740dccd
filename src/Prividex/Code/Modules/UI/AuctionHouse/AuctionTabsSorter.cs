/*
 * Puts tab objects in the hierarchy in list order, lays them out once and then freezes that
 * layout. Start runs it once, and AuctionInstanceView calls the static Sort again when
 * availability or localization changes.
 */
using System.Collections.Generic;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal class AuctionTabsSorter : MonoBehaviour
    {
        [SerializeField] private AuctionInstanceBindings bindings;

        private void Start()
        {
            Sort(bindings.TabsInOrder, bindings.TabsLayouts, bindings.TabsLayoutsRectTransforms);
        }

        internal static void Sort(
            List<Tab> tabsInOrder, 
            List<MyHorizontalOrVerticalLayoutGroup> tabsLayouts, 
            List<RectTransform> tabsContainers)
        {
            tabsInOrder.ForEach(
                (Tab tab) => 
                {
                    // Bring-to-front is off during the reorder, and moving each tab to last place
                    // in turn leaves the sibling order equal to the list order: for [B, A], B goes
                    // last, then A, giving B, A.
                    tab.BringToFrontOnActivation = false;
                    tab.transform.SetAsLastSibling();
                });

            // Layout groups are enabled only for the forced rebuild and disabled again afterwards.
            // This keeps tab positions fixed when a tab later changes sibling order.
            tabsLayouts.ForEach(group => group.enabled = true);
            
            tabsContainers.ForEach(LayoutRebuilder.ForceRebuildLayoutImmediate);
            
            tabsLayouts.ForEach(group => group.enabled = false);

            tabsInOrder.ForEach(
                (Tab tab) =>
                {
                    tab.BringToFrontOnActivation = true;
                });
        }
    }
}

/*
 * Holds inspector-assigned references for the Smithy instance screen: its tab group, its tabs and
 * the layout that arranges those tabs.
 */
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Smithy.Instance
{
    internal class SmithyInstanceBindings : MonoBehaviour
    {
        [SerializeField] private TabGroup tabGroup;
        [SerializeField] private List<Tab> tabs;
        [SerializeField] private MyLayoutGroup tabsLayout;


        internal TabGroup TabGroup => tabGroup;
        /// <summary>
        /// ToList builds a new list on each call, so adding or removing entries never changes the
        /// serialized list, but the Tab objects inside are shared.
        /// </summary>
        internal List<Tab> Tabs => tabs.ToList();
        internal MyLayoutGroup TabsLayout => tabsLayout;
    }
}

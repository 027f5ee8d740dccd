/*
 * Sets a tab's label text and attaches the Tab component on the same GameObject to the given
 * group.
 */
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;

namespace ZenbeRix.Rating.Scripts
{
    public class RatingCategoryTabCompound : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI label;

        internal void Set(string label, TabGroup tabGroup)
        {
            this.label.text = label;
            GetComponent<Tab>().TabGroup = tabGroup;
        }
    }
}

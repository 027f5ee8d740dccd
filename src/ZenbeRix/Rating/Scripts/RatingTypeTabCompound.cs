/*
 * Labels a rating type tab and attaches it to its group, keeping the title that
 * OnTypeTabActivation matches against rating titles.
 */
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;

namespace ZenbeRix.Rating.Scripts
{
    public class RatingTypeTabCompound : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI label;

        internal string Title { get; private set; }

        internal void Set(string label, TabGroup tabGroup)
        {
            Title = label;

            this.label.text = label;
            GetComponent<Tab>().TabGroup = tabGroup;
        }
    }
}

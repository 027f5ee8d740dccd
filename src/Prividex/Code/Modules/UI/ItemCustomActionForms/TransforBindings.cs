/*
 * Holds inspector-assigned references for a form with four item slots (top, centre, left and
 * right), a NumericStepper and a commit button, all exposed read-only.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal class TransforBindings : MonoBehaviour
    {
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private GameObject topItem;
        [SerializeField] private GameObject centreItem;
        [SerializeField] private GameObject leftItem;
        [SerializeField] private GameObject rightItem;
        [SerializeField] private NumericStepper numericStepper;
        [SerializeField] private Button commitButton;

        internal GameObject UiRoot => uiRoot;
        /// <summary>
        /// Each item accessor calls GetComponent&lt;IItem&gt; on every access instead of caching
        /// the result, and yields null if the object lacks the component.
        /// </summary>
        internal IItem TopItem => topItem.GetComponent<IItem>();
        internal IItem CentreItem => centreItem.GetComponent<IItem>();
        internal IItem LeftItem => leftItem.GetComponent<IItem>();
        internal IItem RightItem => rightItem.GetComponent<IItem>();
        internal NumericStepper NumericStepper => numericStepper;
        internal Button CommitButton => commitButton;
    }
}

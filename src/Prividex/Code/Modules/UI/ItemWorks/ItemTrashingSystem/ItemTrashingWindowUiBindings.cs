/*
 * Holds the trash window's serialized widget references and exposes them read-only to the trashing
 * system in the same assembly, which fills the title and item view, toggles the stepper group and
 * listens on the commit button.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemTrashingSystem
{
    public class ItemTrashingWindowUiBindings : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private GameObject itemGameObject;
        [SerializeField]
        private Button commitButton;
        [SerializeField]
        private NumericStepper stepper;
        [SerializeField]
        private GameObject stepperGroup;
        
        internal TextMeshProUGUI Title => title;
        /// <summary>
        /// Looks up the IItem component on each access instead of caching it.
        /// </summary>
        internal IItem Item => itemGameObject.GetComponent<IItem>();
        internal Button CommitButton => commitButton;
        internal NumericStepper Stepper => stepper;
        internal GameObject StepperGroup => stepperGroup;
    }
}

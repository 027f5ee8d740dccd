/*
 * Exposes the nickname input and commit button that MurderCompound reads from the opened Murder
 * form via GetComponent.
 */
namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    internal class MurderBindings : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField inputField;

        [SerializeField]
        private Button commitButton;

        internal TMP_InputField InputField => inputField;

        internal Button CommitButton => commitButton;
    }
}

using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemCustomActions
{
    /// <summary>
    /// The item actions popup's references: a button per custom action (light and dark rows
    /// cloned into the container), the trash button, the put on / take off button and cancel.
    /// </summary>
    internal class ItemCustomActionsBindings : MonoBehaviour
    {
        [SerializeField] private GameObject customButtonsRoot;
        [SerializeField] private GameObject customButtonsContainer;
        [SerializeField] private ItemCustomActionButtonBindings lightButtonPrefab;
        [SerializeField] private ItemCustomActionButtonBindings darkButtonPrefab;
        [SerializeField] private GameObject trashButtonHolder;
        [SerializeField] private Button trashButton;
        [SerializeField] private GameObject contextButtonHolder;
        [SerializeField] private Button contextButton;
        [SerializeField] private TextMeshProUGUI contextButtonLabel;
        [SerializeField] private Button cancelButton;

        /// <summary>
        /// Raised when the popup's scale-in ends, as its size on screen changes then.
        /// </summary>
        internal event Action OnScaleDone;

        internal GameObject CustomButtonsRoot => customButtonsRoot;
        internal GameObject CustomButtonsContainer => customButtonsContainer;
        internal ItemCustomActionButtonBindings LightButtonPrefab => lightButtonPrefab;
        internal ItemCustomActionButtonBindings DarkButtonPrefab => darkButtonPrefab;
        internal GameObject TrashButtonHolder => trashButtonHolder;
        internal Button TrashButton => trashButton;
        internal GameObject ContextButtonHolder => contextButtonHolder;
        internal Button ContextButton => contextButton;
        internal TextMeshProUGUI ContextButtonLabel => contextButtonLabel;
        internal Button CancelButton => cancelButton;
        internal RectTransform RectTransform => (RectTransform)transform;

        /// <summary>
        /// Called by the scale-in animation when it ends.
        /// </summary>
        public void ScaleDone() => OnScaleDone?.Invoke();
    }

    /// <summary>
    /// One custom action's row in the popup: its label and its button's click.
    /// </summary>
    internal class ItemCustomActionButtonBindings : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI labelField;
        [SerializeField] private Button button;

        internal TextMeshProUGUI LabelField => labelField;
        internal UnityEvent OnClick => button.onClick;
    }
}

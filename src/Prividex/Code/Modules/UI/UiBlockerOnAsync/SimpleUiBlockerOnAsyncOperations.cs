/*
 * Blocks the UI by switching a visual root on and off with no animation, and registers with
 * MainConvergence for the component's lifetime.
 */
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.UiBlockerOnAsync
{
    public class SimpleUiBlockerOnAsyncOperations : AbstractUiBlocker, IUIBlocker, Prividex.Code.Common.Interfaces.UI.IUIBlocker
    {
        [SerializeField] private GameObject blockerVisualRoot;

        private void Awake()
        {
            MainConvergence.Register(this);
        }

        private void OnDestroy()
        {
            // This pairs with the Register call in Awake, so the component is removed from
            // MainConvergence when destroyed.
            MainConvergence.Unregister(this);
        }

        public override void BlockUI()
        {
            EnableBlocker();
        }

        public override void UnblockUI()
        {
            DisableBlocker();
        }

        private void EnableBlocker()
        {
            // The switch is immediate, and repeated calls only set the same state again.
            blockerVisualRoot.SetActive(true);
        }

        private void DisableBlocker()
        {
            blockerVisualRoot.SetActive(false);
        }
    }
}

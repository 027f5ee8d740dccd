/*
 * Blocks or releases the UI by switching a visual root on or off at once, with no fade.
 */
using UnityEngine;
using com.rensavik.Unity.Converged;

namespace Prividex.Code.Modules.UI.UiBlockerOnAsync
{
    public partial class SimpleUiBlockerOnAsyncOperations : ConvergedMonoBehaviour
    {
        public void BlockUI()
        {
            EnableBlocker();
        }

        public void UnblockUI()
        {
            DisableBlocker();
        }

        private void EnableBlocker()
        {
            // The root is expected to hold whatever catches input.
            blockerVisualRoot.SetActive(true);
        }

        private void DisableBlocker()
        {
            blockerVisualRoot.SetActive(false);
        }
    }
}

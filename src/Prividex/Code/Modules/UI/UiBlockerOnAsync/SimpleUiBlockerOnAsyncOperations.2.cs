/*
 * Blocks or unblocks the UI by switching a blocker root object on or off with no fade; BlockUI and
 * UnblockUI just forward to the private toggles.
 */
using com.rensavik.Unity.Converged;
using UnityEngine;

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
            blockerVisualRoot.SetActive(true);
        }

        private void DisableBlocker()
        {
            blockerVisualRoot.SetActive(false);
        }
    }
}

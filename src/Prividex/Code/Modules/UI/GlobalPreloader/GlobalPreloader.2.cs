/*
 * Keeps the UI blocked while any load is outstanding, counting LoadBegin and LoadEnd calls so only
 * the first begin blocks and the matching last end unblocks.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.UI;
using UnityEngine;

namespace Prividex.Code.Modules.UI.GlobalPreloader
{
    public partial class GlobalPreloader : ConvergedMonoBehaviour
    {
        protected override void Awake()
        {
            base.Awake();
            uiBlocker = uiBlockerGameObject.GetComponent<IUIBlocker>();
            uiBlocker.UnblockUI();
        }

        public void LoadBegin()
        {
            Increase();
        }

        public void LoadEnd()
        {
            Decrease();
        }

        private void Increase()
        {
            // Only the step from 0 to 1 blocks; overlapping loads just raise the count.
            if (++queueLength == 1)
            {
                uiBlocker.BlockUI();
            }
        }

        private void Decrease()
        {
            // Two begins then two ends give counts 2, 1, 0, so only the last end unblocks.
            if (--queueLength == 0)
            {
                uiBlocker.UnblockUI();
            }
            else if (queueLength < 0)
            {
                Debug.LogError("GlobalPreloader queue length became negative. Not fatal but this really shouldn't happen.");
                // An unmatched LoadEnd leaves the count at -1; resetting to 0 lets the next
                // LoadBegin block again.
                UnblockAndReset();
            }
        }

        public void UnblockAndReset()
        {
            // Loads still running will later call LoadEnd and go negative, hitting the reset path
            // above.
            uiBlocker.UnblockUI();
            queueLength = 0;
        }
    }
}

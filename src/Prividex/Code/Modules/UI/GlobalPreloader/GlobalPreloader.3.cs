/*
 * Counts loads in progress and blocks the UI while that count is above zero. LoadBegin and LoadEnd
 * are expected in matching pairs, and both rely on Awake having fetched the blocker first.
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
            // Starts unblocked, matching a count of zero.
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
            ++queueLength;

            // Only the first overlapping load blocks, so two LoadBegin calls (counts 1, 2) block
            // once.
            if (queueLength == 1)
            {
                uiBlocker.BlockUI();
            }
        }

        private void Decrease()
        {
            --queueLength;

            // Unblocks only when the last pending load ends, so 2 to 1 stays blocked.
            if (queueLength == 0)
            {
                uiBlocker.UnblockUI();
            } else if (queueLength < 0)
            {
                Debug.LogError("GlobalPreloader queue length became negative. Not fatal but this really shouldn't happen. This will probably lead to the preloader not showing anymore." );
            }
        }
    }
}

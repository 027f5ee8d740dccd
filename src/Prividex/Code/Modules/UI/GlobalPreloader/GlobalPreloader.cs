/*
 * Counts pending loads so that overlapping LoadBegin/LoadEnd pairs share one UI block: the count
 * going from 0 to 1 blocks the UI, and returning to 0 unblocks it. While hidden mode is on, these
 * transitions leave the blocker alone, and SetHiddenMode applies or lifts the block when loads are
 * pending. The component registers itself with the convergence on Awake and unregisters on
 * destroy.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.UI;
using UnityEngine;

namespace Prividex.Code.Modules.UI.GlobalPreloader
{
    public class GlobalPreloader : MonoBehaviour, IGlobalPreloader, Prividex.Code.Common.Abstractions.UI.IGlobalPreloader
    {
        [SerializeField]
        private AbstractConvergence convergence;

        [SerializeField]
        private GameObject uiBlockerGameObject;

        /// <summary>
        /// LoadBegin calls not yet matched by LoadEnd; for example, two begins then one end leaves
        /// 1, so the UI stays blocked.
        /// </summary>
        private int queueLength;

        private IUIBlocker uiBlocker;

        private bool isHiddenMode;

        protected void Awake()
        {
            convergence.Register(this);
            // The blocker must be resolved here, before any load call reaches Increase or
            // Decrease.
            uiBlocker = uiBlockerGameObject.GetComponent<IUIBlocker>();
        }

        void OnDestroy()
        {
            convergence?.Unregister(this);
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
            queueLength++;

            if (queueLength == 1 && !isHiddenMode)
                uiBlocker.BlockUI();
        }

        private void Decrease()
        {
            queueLength--;

            // In hidden mode a count reaching 0 touches nothing, since the second branch fires
            // only below 0.
            if (queueLength == 0 && !isHiddenMode)
                uiBlocker.UnblockUI();
            else if (queueLength < 0)
            {
                Debug.LogError("GlobalPreloader queue length became negative. Not fatal but this really shouldn't happen.");
                // Recovery unblocks even in hidden mode and sets the count back to 0.
                UnblockAndReset();
            }
        }

        public void UnblockAndReset()
        {
            uiBlocker.UnblockUI();
            queueLength = 0;
        }

        public void SetHiddenMode(bool hide)
        {
            isHiddenMode = hide;

            if (!hide)
            {
                if (queueLength > 0)
                    uiBlocker.BlockUI();
            }
            else
            {
                if (queueLength > 0)
                    uiBlocker.UnblockUI();
            }
        }
    }
}

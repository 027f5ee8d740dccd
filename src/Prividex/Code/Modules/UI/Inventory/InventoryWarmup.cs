/*
 * Pre-creates inventory item objects once authentication is done, returns them all to the pool,
 * then signals readiness. With bypass set, ReadyUp marks ready at once and the authentication
 * response does nothing. Otherwise RespondToAuthenticationDone loads full inventory data, and on
 * success CR_Acheron produces one item per reported count, then releases each one. A load error
 * also calls Ready, so OnReady fires whether or not loading succeeds.
 */
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Utils;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Inventory
{
    public class InventoryWarmup : com.rensavik.Unity.Converged.ConvergedMonoBehaviour, IMustReadyOnApplicationStart, IAuthenticationDoneResponder
    {
        [SerializeField] private bool bypass;
        public event System.Action OnReady;
        /// <summary>
        /// Only Ready sets this, and nothing resets it to false.
        /// </summary>
        public bool IsReady { get; private set; }
        public void ReadyUp()
        {
            if (bypass)
            {
                Ready();
            }
        }

        public void RespondToAuthenticationDone()
        {
            if (bypass)
            {
                return;
            }
            var inventoryDataTransceiver = Convergence.Ask<InventoryDataTransceiver>();
            // The error callback calls Ready directly, so startup is not held back when loading
            // fails.
            inventoryDataTransceiver.LoadPrimaryDataAsync(
                InventoryRequestVariants.FullInventory,
                data => StartCoroutine(CR_Acheron(data)),
                error => Ready()
            );
        }

        private void Ready()
        {
            IsReady = true;
            OnReady?.Invoke();
        }

        private IEnumerator CR_Acheron(IInventoryPrimaryData data)
        {
            float start = Time.realtimeSinceStartup;
            float completed = Time.realtimeSinceStartup;
            var itemsFactory = Convergence.Ask<IItemsFactory>();
            var count = data.ItemsCount;
            this.Trace($"Warming up inventory. Producing {count} items.");
            // Every item is held here before any is released, so all count items exist at the same
            // time.
            var itemBuffer = new IItem[count];
            for (int i = 0; i < count; ++i)
            {
                itemBuffer[i] = itemsFactory.ProduceRegularItemFromPool();
                // The elapsed time is measured since the last yield or since the phase began. For
                // example, after 0.2 s it passes the limit of about a sixth of a second, waits one
                // frame and resets the timer.
                var dt = Time.realtimeSinceStartup - completed;
                if (dt > 0.16666667f)
                {
                    yield return null; // NOTE: Giving time to our precious render thread.
                    completed = Time.realtimeSinceStartup;
                }
            }
            this.Trace($"Warmup finished, took {Time.realtimeSinceStartup - start} seconds.");
            this.Trace("Pooling items.");
            // This resets the timer so the pooling phase gets its own time budget instead of
            // carrying over the production phase's elapsed time.
            completed = Time.realtimeSinceStartup;
            var itemList = itemBuffer.ToArray(); // NOTE: We do not need it to be enumerable at this point.
            foreach (var item in itemList)
            {
                item.ReleaseToPool();
                var dt = Time.realtimeSinceStartup - completed;
                if (dt > 0.16666667f)
                {
                    yield return null; // NOTE: Giving time to our precious render thread.
                    completed = Time.realtimeSinceStartup;
                }
            }
            itemList = null; // NOTE: Discarding heap for GC.
            this.Trace("Pooling finished.");
            Ready();
        }
    }

    internal enum InventoryDesigns
    {
        Light,
        Dark
    }
}

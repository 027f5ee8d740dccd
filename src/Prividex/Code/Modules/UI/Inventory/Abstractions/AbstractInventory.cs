/*
 * Unity component base that exposes an inventory's controller and model provider.
 */
using UnityEngine;

namespace Prividex.Code.Modules.UI.Inventory.Abstractions {
    public abstract class AbstractInventory : MonoBehaviour {
        public abstract IInventoryController GetInventoryController();

        public abstract IInventoryModelProvider GetInventoryModelProvider();
    }
}

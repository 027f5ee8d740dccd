/*
 * Registers this component with a serialized convergence hub while it exists, and on request
 * fetches the UI manager through that hub to open the payments screen.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.Purchasing.PurchaseUIMediator.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Purchasing.PurchaseUIMediator
{
    internal class PurchaseUIMediator : MonoBehaviour, IPurchaseUIMediator
    {
        [SerializeField] private AbstractConvergence convergence;
        
        private void Awake()
        {
            convergence.Register(this);
        }
        
        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }
        
        public void GoToPayments()
        {
            // Works only once an IUiManager is resolvable from the convergence hub.
            convergence.Ask<IUiManager>().OpenArbitraryUi(Uis.Payments);
        }
    }
}

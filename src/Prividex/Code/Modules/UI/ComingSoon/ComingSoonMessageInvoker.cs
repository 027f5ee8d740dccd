/*
 * Unity's event system calls `OnPointerClick` when this object is clicked, and the click is
 * forwarded to the coming-soon manager that `Convergence` supplies.
 */
using Prividex.Code.Common.Interfaces.UI.ComingSoon;

using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.UI.ComingSoon
{
    public class ComingSoonMessageInvoker : com.rensavik.Unity.Converged.ConvergedMonoBehaviour, IPointerClickHandler
    {
        private void Start()
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Uses the overload without a callback, so nothing runs when the message closes.
            Convergence.Ask<IComingSoonManager>().ShowComingSoonText();
        }
    }
}

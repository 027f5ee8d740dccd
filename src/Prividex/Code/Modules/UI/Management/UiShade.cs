/*
 * Serves as a backdrop instantiated behind each opened UI, configured from that UI's config; a
 * click asks the manager to close the topmost UI, and the manager destroys it on close.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Management
{
    public class UiShade : ConvergedMonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private CanvasGroup canvasGroup;
        
        public void OnPointerClick(PointerEventData eventData)
        {
            // Acts on the last opened UI, and only if its config sets ShadeClosesThisUi.
            Convergence.Ask<UiManager>().CloseCurrentUiWithShade();
        }

        public void Setup(AbstractUiConfig uiConfig)
        {
            // With bypass set, clicks pass through to what lies behind, so this click handler is
            // not reached.
            canvasGroup.blocksRaycasts = !uiConfig.ShadeRaycastBypass;
            if (uiConfig.TransparentShade)
            {
                canvasGroup.alpha = 0f;
            }

        }
        
        public void Remove()
        {
            Destroy(gameObject);
        }
    }
}

/*
 * Shows a localized hint while the pointer is over this UI element. Start resolves the hint
 * manager and the localization provider through the convergence. Pointer enter shows the string
 * for localizationKey, and pointer exit closes the hint. isPointerOver records whether this
 * component opened a hint, so disabling or destroying it while hovered closes that hint once.
 */
using UnityEngine;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.Hints;
using Prividex.Scripts.Extensions;
using UnityEngine.EventSystems;

namespace VelroLix
{
    public class SimpleLocalizedHintInvoker : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private string localizationKey;
        [SerializeField]
        private ConvergenceConnectorValue _convergence;
        private bool isPointerOver;
        private ISimpleHintManager _hintsManager;
        private IRawLocalizationDataProvider _rawLocalizationDataProvider;

        private void Start()
        {
            _hintsManager = _convergence.Value.Ask<ISimpleHintManager>();
            _rawLocalizationDataProvider = _convergence.Value.Ask<IRawLocalizationDataProvider>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            isPointerOver = true;
            _hintsManager.ShowHint(_rawLocalizationDataProvider.GetLocalizedString(localizationKey));
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isPointerOver = false;
            _hintsManager.CloseHint();
        }

        private void OnDisable()
        {
            // The flag keeps disable and destroy from closing a hint this component did not open.
            if (isPointerOver)
            {
                _hintsManager.CloseHint();
                isPointerOver = false;
            }
        }

        private void OnDestroy()
        {
            if (isPointerOver)
            {
                _hintsManager.CloseHint();
                isPointerOver = false;
            }
        }
    }
}

/*
 * Acts as the hint manager. Start resolves a tweener and the UI manager, hands the tweener to the
 * sibling view, and closes any hint whenever a UI opens or closes. Showing a hint passes a model
 * to the view, and closing passes null.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.UI.Hints;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.SimpleHints {
    [RequireComponent(typeof(SimpleHintView))]
    internal class SimpleHintController : ConvergedMonoBehaviour, ISimpleHintManager {
        private SimpleHintView view;

        private void Start() {
            var tweener = Convergence.Ask<ITweener>();
            view = GetComponent<SimpleHintView>();
            view.Tweener = tweener;
            
            var uiManager = Convergence.Ask<IUiManager>();

            uiManager.OnUiOpen += n => CloseHint();
            uiManager.OnUiClose += n => CloseHint();
        }

        public void ShowHint(ISimpleHintModel model) {
            view.SetModel(model);
        }

        public void ShowHint(string richText) {
            var modelText = ScriptableObject.CreateInstance<SimpleHintModel>();
            // Empty or whitespace text leaves the model's Text unset, so the view builds nothing
            // visible for it.
            if (!string.IsNullOrWhiteSpace(richText)) {
                modelText.Text = richText;
            }
            ShowHint(modelText);
        }

        public void CloseHint() {
            view.SetModel(null);
        }
    }
}

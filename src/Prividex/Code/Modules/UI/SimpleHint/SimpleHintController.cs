/*
 * Registers itself with MainConvergence as the entry point for showing and closing simple hints,
 * and passes each model to the sibling SimpleHintView. The view is only assigned in Start, where
 * it also gets its tweener, so ShowHint and CloseHint rely on Start having run. Any UI opening or
 * closing closes the current hint.
 */
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.SimpleHint {
    [RequireComponent(typeof(SimpleHintView))]
    internal class SimpleHintController : MonoBehaviour, ISimpleHintManager {
        private SimpleHintView view;

        private void Awake() {
            MainConvergence.Register(this);
        }

        private void OnDestroy() {
            MainConvergence.Unregister(this);
        }

        private void Start() {
            view = GetComponent<SimpleHintView>();
            view.Tweener = MainConvergence.Ask<ITweener>();

            IUiManager uiManager = MainConvergence.Ask<IUiManager>();
            uiManager.OnUiOpen += _ => CloseHint();
            uiManager.OnUiClose += _ => CloseHint();
        }

        public void ShowHint(ISimpleHintModel model) {
            view.SetModel(model);
        }

        /// <summary>
        /// Blank or whitespace text leaves the model's text null, so the view shows nothing but
        /// still takes the model and starts positioning it.
        /// </summary>
        public void ShowHint(string richText) {
            SimpleHintModel model = new();
            if (!string.IsNullOrWhiteSpace(richText)) {
                model.Text = richText;
            }

            ShowHint(model);
        }

        public void CloseHint() {
            view.SetModel(null);
        }
    }
}

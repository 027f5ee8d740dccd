/*
 * Attaches a hint to a UI element. In non-touch mode, pointer enter and exit show and close it;
 * ShowTouchHint and HideTouchHint do the same for touch callers. The model is built lazily from
 * the serialized rich text, and the controller is resolved in Start, so show calls rely on Start
 * having run. The showingHint flag records whether this invoker opened the hint, so losing focus,
 * pausing, disabling or destroying closes only a hint it opened.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces.UI.Hints;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.TouchHinting;
using Prividex.Code.Modules.UI.TouchHinting.Abstractions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.UI.SimpleHints {
    internal class SimpleHintInvoker : ConvergedMonoBehaviour, ISimpleHintInvoker, ITouchHintInvokerSlave, IPointerEnterHandler, IPointerExitHandler {
        [SerializeField] private string richText;
        private SimpleHintModel model;
        private SimpleHintController manager;
        private bool showingHint;
        private bool isStarted;

        public GameObject GameObject => gameObject;
        protected override void Awake() {
            base.Awake();
            // Creating the model in Awake captures the serialized text before any GetModel call,
            // and GetModel still guards against a missing model.
            MakeModelIfNull();
        }

        private void Start() {
            manager = Convergence.Ask<SimpleHintController>();
            isStarted = true;
        }

        public ISimpleHintModel GetModel() {
            MakeModelIfNull();
            return model;
        }
        
        /// <summary>
        /// This runs its body at most once per instance, so later edits to richText never reach an
        /// existing model.
        /// </summary>
        private void MakeModelIfNull() {
            if (model == null) {
                model = ScriptableObject.CreateInstance<SimpleHintModel>();
                if (!string.IsNullOrWhiteSpace(richText)) {
                    model.Text = richText;
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData) {
            // In touch mode, pointer events are ignored so that the touch methods alone control
            // the hint.
            if (!ApplicationConfig.IsTouchMode) {
                showingHint = true;
                manager.ShowHint(GetModel());
            }
        }

        public void OnPointerExit(PointerEventData eventData) {
            if (!ApplicationConfig.IsTouchMode) {
                showingHint = false;
                manager.CloseHint();
            }
        }

        private void OnApplicationFocus(bool hasFocus) {
            if (!hasFocus && showingHint) {
                manager.CloseHint();
                showingHint = false;
            }
        }

        private void OnApplicationPause(bool pauseStatus) {
            if (pauseStatus && showingHint) {
                manager.CloseHint();
                showingHint = false;
            }
        }

        private void OnDisable() {
            if (showingHint) {
                manager.CloseHint();
                showingHint = false;
            }        
        }
        
        protected override void OnDestroy() {
            base.OnDestroy();
            if (showingHint) {
                manager.CloseHint();
                showingHint = false;
            }
        }

        public bool Enabled {
            get => enabled;
            set => enabled = value;
        }
        public void ShowTouchHint() {
            showingHint = true;
            if (manager == null) {
                // Logs whether Start has run when the controller is still unresolved.
                this.Trace("######## Diagnostics. IsStarted:", isStarted);
            }
            manager.ShowHint(GetModel());
        }

        public void HideTouchHint() {
            showingHint = false;
            manager.CloseHint();
        }
    }
}

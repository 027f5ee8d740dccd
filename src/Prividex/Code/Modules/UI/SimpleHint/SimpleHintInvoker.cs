/*
 * Shows an element's hint through SimpleHintController on pointer enter and hides it on exit
 * outside touch mode; in touch mode this is done through ShowTouchHint and HideTouchHint instead.
 * One SimpleHintModel is built lazily from the serialized richText, and the two are kept in step
 * when Text changes. The showingHint flag records whether this invoker last opened the hint, and
 * focus loss, pause, disable and destroy close the hint only when it is set.
 */
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.SimpleHint.Abstractions;
using Prividex.Code.Modules.UI.TouchHinting.Abstractions;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.UI.SimpleHint {
    internal class SimpleHintInvoker : AbstractSimpleHintInvoker, ISimpleHintInvoker, ITouchHintInvokerSlave,
        IPointerEnterHandler, IPointerExitHandler {
        [SerializeField] private string richText;

        /// <summary>
        /// Created by MakeModelIfNull from Awake, GetModel or the Text setter, whichever runs
        /// first; the same instance is reused after that.
        /// </summary>
        private SimpleHintModel model;

        private SimpleHintController manager;

        private bool showingHint;

        public GameObject GameObject => gameObject;

        public override event Action OnTextChange;

        private void Awake() {
            MakeModelIfNull();
        }

        private void Start() {
            manager = MainConvergence.Ask<SimpleHintController>();
        }

        public ISimpleHintModel GetModel() {
            MakeModelIfNull();
            return model;
        }

        private void MakeModelIfNull() {
            if (model == null) {
                model = new SimpleHintModel();
                if (!string.IsNullOrWhiteSpace(richText)) {
                    model.Text = richText;
                }
            }
        }

        public override string Text {
            get => richText;
            set {
                if (value != richText) {
                    MakeModelIfNull();
                    // Both the serialized field and the model are updated. The model raises its
                    // own OnTextChange, which lets a view showing this hint refresh its label, and
                    // then this invoker's event fires.
                    richText = model.Text = value;
                    OnTextChange?.Invoke();
                }
            }
        }

        public override void SetText(string richText) => Text = richText;

        public void OnPointerEnter(PointerEventData eventData) {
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
            // Skipped when this invoker did not open the hint, so it leaves a hint shown by
            // another element open.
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

        private void OnDestroy() {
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
            manager.ShowHint(GetModel());
        }

        public void HideTouchHint() {
            showingHint = false;
            manager.CloseHint();
        }
    }
}

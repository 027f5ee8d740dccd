/*
 * Holds a hint's text and raises OnTextChange only when a different value is assigned; assigning
 * the same string does nothing.
 */
using Prividex.Code.Common.Abstractions.UI.Hints;
using System;

namespace Prividex.Code.Modules.UI.SimpleHint {
    internal class SimpleHintModel : ISimpleHintModel {
        private string text;

        public string Text {
            get => text;
            set {
                if (value != text) {
                    text = value;
                    OnTextChange?.Invoke();
                }
            }
        }

        public event Action OnTextChange;
    }
}

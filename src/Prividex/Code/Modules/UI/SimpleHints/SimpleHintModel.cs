/*
 * Holds hint text as a ScriptableObject and raises OnTextChange only when the assigned text
 * differs from the stored value, so listeners refresh only on real changes.
 */
using System;
using Prividex.Code.Common.Interfaces.UI.Hints;
using UnityEngine;

namespace Prividex.Code.Modules.UI.SimpleHints {
    internal class SimpleHintModel : ScriptableObject, ISimpleHintModel {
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

using System;
using UnityEngine;

namespace Prividex.Code.Modules.UI.SimpleHint.Abstractions
{
    /// <summary>
    /// Subclasses are MonoBehaviours, so each one lives on a GameObject.
    /// </summary>
    public abstract class AbstractSimpleHintInvoker : MonoBehaviour
    {
        /// <summary>
        /// The text may hold rich text markup for the subclass to render.
        /// </summary>
        public abstract void SetText(string richText);

        /// <summary>
        /// The hint's text; setting another text raises OnTextChange.
        /// </summary>
        public abstract string Text { get; set; }

        public abstract event Action OnTextChange;
    }
}

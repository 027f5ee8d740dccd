using System;
using UnityEngine;

namespace Prividex.Code.Modules.CopyToClipboardWorkaround.Abstractions
{
    /// <summary>
    /// Base class for the copy to clipboard workaround button
    /// </summary>
    public abstract class AbstractCopyToClipboardButtonWorkaround : MonoBehaviour
    {
        /// <summary>
        /// Takes a function instead of a string, so the text to copy can be read each time it is
        /// needed, not fixed at setup.
        /// </summary>
        public abstract void Setup(Func<string> textGetter);
    }
}

using System;

namespace Prividex.Code.Modules.CopyToClipboardWorkaround.Abstractions
{
    /// <summary>
    /// Public interface for the copy to clipboard workaround button
    /// </summary>
    public interface ICopyToClipboardButtonWorkaround
    {
        /// <summary>
        /// The text comes from the getter function, letting callers supply text that changes after
        /// setup.
        /// </summary>
        void Setup(Func<string> textGetter);
    }
}

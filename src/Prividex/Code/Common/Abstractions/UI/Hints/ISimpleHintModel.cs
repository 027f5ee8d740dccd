/*
 * Holds hint text in a settable Text property, next to an OnTextChange event for listeners that
 * redraw when the text changes.
 */
using System;

namespace Prividex.Code.Common.Abstractions.UI.Hints
{
    public interface ISimpleHintModel
    {
        event Action OnTextChange;
        string Text { get; set; }
    }
}

/*
 * Hint text that can be read and set, with an OnTextChange event for listeners.
 */
using System;

namespace Prividex.Code.Common.Interfaces.UI.Hints
{
    public interface ISimpleHintModel
    {
        event Action OnTextChange;
        
        string Text{ get; set; }
    }
}

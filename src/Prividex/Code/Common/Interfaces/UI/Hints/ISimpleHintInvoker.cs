/*
 * Hint source element: it supplies its ISimpleHintModel, can be enabled or disabled, and exposes
 * its GameObject.
 */
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.UI.Hints
{
    public interface ISimpleHintInvoker
    {
        ISimpleHintModel GetModel();

        bool Enabled { get; set; }

        GameObject GameObject { get; }
    }
}

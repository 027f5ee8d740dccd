/*
 * Contract for an object that supplies a simple hint model, can be enabled or disabled, and
 * exposes its Unity GameObject.
 */
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.UI.Hints
{
    public interface ISimpleHintInvoker
    {
        ISimpleHintModel GetModel();
        bool Enabled { get; set; }
        GameObject GameObject { get; }
    }
}

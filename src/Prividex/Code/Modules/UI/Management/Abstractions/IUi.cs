/*
 * Lets any Unity component expose its UiConfig. A MonoBehaviour's inherited gameObject property
 * already satisfies the gameObject member.
 */
using UnityEngine;

namespace Prividex.Code.Modules.UI.Management.Abstractions
{
    public interface IUi
    {
        AbstractUiConfig UiConfig { get; }
        GameObject gameObject { get; }
    }
}

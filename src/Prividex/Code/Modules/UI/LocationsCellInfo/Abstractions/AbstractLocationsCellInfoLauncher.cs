/*
 * Declares a ScriptableObject subclass that adds no fields or behavior.
 */
using UnityEngine;

namespace Prividex.Code.Modules.UI.LocationsCellInfo.Abstractions
{
    /// <summary>
    /// Not marked abstract, so Unity can instantiate it directly.
    /// </summary>
    public class AbstractLocationsCellInfoLauncher : ScriptableObject
    {
    }
}

/*
 * Each interface here raises its own parameterless event when its toggle is used.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.UI.Frame
{
    public interface IPanoramaToggleNotifier
    {
        event Action OnPanoramaToggle;
    }

    public interface IGridToggleNotifier
    {
        event Action OnGridToggle;
    }
}

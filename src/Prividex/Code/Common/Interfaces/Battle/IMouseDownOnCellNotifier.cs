/*
 * Raises an event with the grid cell where the mouse button went down.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IMouseDownOnCellNotifier {
        event Action<Vector3Int> OnMouseDownOnCell;
    }
}

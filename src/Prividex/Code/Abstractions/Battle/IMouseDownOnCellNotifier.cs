/*
 * Raises the cell position where a mouse-down happened.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IMouseDownOnCellNotifier
    {
        event Action<Vector3Int> OnMouseDownOnCell;
    }
}

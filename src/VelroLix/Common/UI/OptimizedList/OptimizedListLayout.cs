/*
 * Declares a two-value layout enum, Grid as 0 and List as 1.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.Common.UI.OptimizedList
{
    public enum OptimizedListLayout
    {
        Grid,
        List
    }
}

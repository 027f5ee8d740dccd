// EditModes.cs
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Prividex.Code.Modules.LocationsActorsEditor {
    [System.Serializable]
    public enum EditModes
    {
        /// <summary>
        /// Unset is the default value, meaning no mode chosen.
        /// </summary>
        Unset,
        Pivot,
        PlayerIndicator
    }
}

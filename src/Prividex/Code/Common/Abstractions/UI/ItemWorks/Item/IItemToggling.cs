/*
 * Toggle wrapper for an item: a settable Unity ToggleGroup, the Toggle itself, a settable selected
 * state and an OnValueChange event.
 */
using System;
using UnityEngine.UI;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemToggling
    {
        ToggleGroup ToggleGroup { get; set; }
        Toggle Toggle { get; }
        bool ToggleSelected { get; set; }
        event Action OnValueChange;
    }
}

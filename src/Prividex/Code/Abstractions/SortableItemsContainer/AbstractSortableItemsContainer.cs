/*
 * Abstract Unity component contract for an item-model container, exposing filter-change and
 * items-added events, a settable sort-mode flag, and saving of a sorting given by item ids.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;

namespace Prividex.Code.Abstractions.SortableItemsContainer
{
  public abstract class AbstractSortableItemsContainer : MonoBehaviour
  {
    /// <summary>
    /// Carries no arguments, so listeners must read IsAnyFilterActive or GetAllItems themselves.
    /// </summary>
    public abstract event Action OnAnyFilterChange;
    public abstract event Action<List<IItemModel>> OnItemsAdded;
    public abstract List<IItemModel> GetAllItems();
    public abstract bool IsAnyFilterActive { get; }
    public abstract bool IsSortModeOn { get; set; }
    public abstract void SaveSorting(IEnumerable<long> itemIds, Action callback);
  }
}

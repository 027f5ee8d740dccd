/*
 * Drives one column header of the clan statistics table only through inspector-wired UnityEvents.
 * Setup pushes the title and both alignments to the prefab's listeners and stores the sort
 * callback. A click routed to TriggerSort runs that callback. The owner then reports the new state
 * back through IndicateSort, which fires one of the active/inactive events and one of the
 * ascending/descending events.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.UI.Clans.ClanStatistics
{
    internal class ClanStatisticHeaderTitle : MonoBehaviour
    {
        [SerializeField]
        UnityEvent<string> OnSetTitle;
        [SerializeField]
        UnityEvent<TextAlignment> OnSetTextAlignment;
        [SerializeField]
        UnityEvent<TextAnchor> OnSetLayoutAlignment;
        [SerializeField]
        UnityEvent OnSetSortActive;
        [SerializeField]
        UnityEvent OnSetSortInactive;
        [SerializeField]
        UnityEvent OnSetSortAscending;
        [SerializeField]
        UnityEvent OnSetSortDescending;
        
        Action sortCallback;

        internal void Setup(string title, TextAnchor layoutAlignment, TextAlignment textAlignment, Action sortCallback)
        {
            OnSetTitle?.Invoke(title);
            OnSetLayoutAlignment?.Invoke(layoutAlignment);
            OnSetTextAlignment?.Invoke(textAlignment);
            this.sortCallback = sortCallback;
        }

        public void TriggerSort()
        {
            // Setup must have run first, because sortCallback is null until then and this would
            // throw.
            sortCallback.Invoke();
        }

        internal void IndicateSort(bool isColumnSortActive, bool isSortAscending)
        {
            if (isColumnSortActive)
            {
                OnSetSortActive?.Invoke();
            }
            else
            {
                OnSetSortInactive?.Invoke();
            }
            
            if (isSortAscending)
            {
                OnSetSortAscending?.Invoke();
            }
            else
            {
                OnSetSortDescending?.Invoke();
            }
        }
    }
}

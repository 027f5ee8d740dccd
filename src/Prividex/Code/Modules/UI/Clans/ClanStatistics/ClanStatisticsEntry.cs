/*
 * Renders one row of the statistics table. Setup keeps the row's raw strings in Values, tints the
 * row through the odd/even events and spawns one value cell per string, in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.UI.Clans.ClanStatistics
{
    internal class ClanStatisticsEntry : MonoBehaviour
    {
        [SerializeField]
        Transform valuesContainer;
        [SerializeField]
        ClanStatisticsEntryValue valuePrefab;
        [SerializeField]
        UnityEvent OnIsOdd;
        [SerializeField]
        UnityEvent OnIsEven;

        /// <summary>
        /// Raw cell strings in column order. The owning table indexes this by its sort column, so
        /// each row needs more values than the sorted column index.
        /// </summary>
        internal string[] Values { get; private set; }

        // first value is always the title, it's alignment is alway left;
        internal void Setup(List<string> values, bool isOdd)
        {
            Values = values.ToArray();

            SetIsOdd(isOdd);
            
            for (int i = 0; i < values.Count; i++)
            {
                var value = values[i];
                var renderer = Instantiate(valuePrefab, valuesContainer);
                renderer.Setup(value, i == 0 ? TextAlignment.Left : TextAlignment.Center);
            }
        }

        internal void SetIsOdd(bool isOdd)
        {
            if (isOdd)
            {
                OnIsOdd?.Invoke();
            }
            else
            {
                OnIsEven?.Invoke();
            }
        }
    }
}

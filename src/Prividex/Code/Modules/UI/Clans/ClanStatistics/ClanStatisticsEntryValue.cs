/*
 * Passes one table cell's text and alignment to inspector-wired listeners. The owning row calls
 * Setup once per cell, with left alignment for column zero.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.UI.Clans.ClanStatistics
{
    internal class ClanStatisticsEntryValue : MonoBehaviour
    {
        [SerializeField]
        UnityEvent<string> OnSetValueText;
        [SerializeField]
        UnityEvent<TextAlignment> OnSetAlignment;

        internal void Setup(string value, TextAlignment alignment)
        {
            OnSetValueText?.Invoke(value);
            OnSetAlignment?.Invoke(alignment);
        }
    }
}

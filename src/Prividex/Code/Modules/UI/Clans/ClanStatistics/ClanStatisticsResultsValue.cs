/*
 * Shows one cell of the player's own results strip by forwarding its text and alignment to
 * inspector-wired listeners. The statistics panel creates one per label of that user.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.UI.Clans.ClanStatistics
{
    internal class ClanStatisticsResultsValue : MonoBehaviour
    {
        [SerializeField]
        UnityEvent<string> OnSetValueText;
        [SerializeField]
        UnityEvent<TextAlignment> OnSetAlignment;

        internal void SetValue(string value, TextAlignment alignment)
        {
            OnSetValueText?.Invoke(value);
            OnSetAlignment?.Invoke(alignment);
        }
    }
}

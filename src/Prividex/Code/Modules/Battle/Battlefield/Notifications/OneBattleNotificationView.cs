/*
 * Lives on the notice prefab and sets the color and text of its one TextMeshPro label;
 * BattleNotificationsView calls Show once per spawned notice.
 */
using Prividex.Code.Common.Utils;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Notifications
{
    internal class OneBattleNotificationView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textfield;

        internal void Show(string text, Color color)
        {
            MyAssert.IsNotNull(textfield, "OneBattleNotificationView, Show, textfield");
            textfield.color = color;
            textfield.text = text;
        }
    }
}

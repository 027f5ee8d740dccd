using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace ZenbeRix.TempEffects.Scripts
{
    /// <summary>
    /// Keeps the effects shown, for the notifications of their expiry while the application is
    /// paused. Those are the device's local notifications (mobile); the desktop has none, so a pause
    /// schedules nothing here.
    /// </summary>
    public class TempEffectsNotificationsController
    {
        public List<IItemModel> ItemModels { get; set; }

        public void OnApplicationPause(bool pause)
        {
        }
    }
}

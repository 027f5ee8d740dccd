/*
 * Merges heal notices in a list of field changes, editing the list in place. When there are
 * several heals, their values are summed into the last one and the others are removed. Poison
 * damage notices then subtract from that heal, and burn damage notices add to it. A heal that ends
 * at zero or below is removed. Field changes that are not InstantNotificationData are never
 * touched.
 */
using System.Collections.Generic;
using System.Linq;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.Utils;

namespace Prividex.Code.Modules.Battle.Battlefield.Notifications
{
    //# only for InstantNotificationTypes.Heal now
    internal static class BattleNotificationsPreprocessor
    {
        internal static void Preprocess(List<AbstractFieldChange> changesList)
        {
            MyAssert.IsNotNull(changesList, "BattleNotificationsPreprocessor, Preprocess, changesList");
            var allNotifications =
                changesList.FindAll(fieldChange => fieldChange is InstantNotificationData).Cast<InstantNotificationData>()
                    .ToList();
            MyAssert.IsNotNull(allNotifications, "BattleNotificationsPreprocessor, Preprocess, allNotifications");
            var allHeals = allNotifications.FindAll(notificationData =>
            {
                MyAssert.IsNotNull(notificationData, "BattleNotificationsPreprocessor, Preprocess, notificationData");
                return notificationData.Type == InstantNotificationTypes.Heal;
            });
            MyAssert.IsNotNull(allHeals, "BattleNotificationsPreprocessor, Preprocess, allHeals");
            if (!allHeals.Any())
            {
                return;
            }

            var lastHeal = allHeals.Last();
            // A single heal keeps its own value and skips the summing, but the poison and burn
            // adjustments below still apply to it.
            if (allHeals.Count > 1)
            {
                var value = 0;
                if (lastHeal != null)
                {
                    // The loop walks a copy because it removes entries from changesList. Removing
                    // from the list being enumerated would throw.
                    var collectiveChangesList = changesList.ToList();
                    foreach (var fieldChange in collectiveChangesList)
                    {
                        if (fieldChange is InstantNotificationData notificationData)
                        {
                            if (notificationData.Type == InstantNotificationTypes.Heal)
                            {
                                value += notificationData.Value;
                                if (fieldChange != lastHeal)
                                {
                                    changesList.Remove(fieldChange);
                                }
                            }
                        }
                    }

                    // For example, heals of 5, 3 and 4 leave only the last heal, now holding 12.
                    lastHeal.Value = value;
                }
            }

            var poisonDmgNotifications = allNotifications.FindAll(notificationData =>
                notificationData.Type == InstantNotificationTypes.PoisonDMG);
            if (poisonDmgNotifications.Any())
            {
                // Continuing the example, a poison notice of 2 brings the heal to 10, and a burn
                // notice of 1 then raises it to 11.
                poisonDmgNotifications.ForEach(notificationData => lastHeal.Value -= notificationData.Value);
            }

            var burnDmgNotifications = allNotifications.FindAll(notificationData =>
                notificationData.Type == InstantNotificationTypes.BurnDMG);
            if (burnDmgNotifications.Any())
            {
                burnDmgNotifications.ForEach(notificationData => lastHeal.Value += notificationData.Value);
            }

            // A heal of 3 with a poison notice of 5 ends at -2, so the heal is dropped from the
            // list.
            if (lastHeal.Value <= 0)
            {
                changesList.Remove(lastHeal);
            }
        }
    }
}

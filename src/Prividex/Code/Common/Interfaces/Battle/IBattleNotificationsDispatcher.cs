/*
 * An event raised with the data of an instant notification from the server.
 */
using System;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleNotificationsDispatcher {
        event Action<InstantNotificationData> OnInstantNotificationFromServer;
    }
}

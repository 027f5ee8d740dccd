/*
 * Reacts to an instant notification that the server sends during a battle.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleNotificationFromServerResponder {
        void RespondToBattleNotificationFromServer(InstantNotificationData notificationData);
    }
}

/*
 * Receives one InstantNotificationData object that the server sent during the battle.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleNotificationFromServerResponder
    {
        void RespondToBattleNotificationFromServer(
            InstantNotificationData notificationData
        );
    }
}

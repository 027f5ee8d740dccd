/*
 * Receives a TestMessageData test message sent as a custom server message.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;

namespace Prividex.Code.Abstractions.Battle
{
    public interface ITestMessageFromServerResponder
    {
        void RespondToTestMessageFromServer(
            TestMessageData testMessageData
        );
    }
}

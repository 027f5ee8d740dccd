/*
 * Reacts to a test message from the server, given its data.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface ITestMessageFromServerResponder {
        void RespondToTestMessageFromServer(TestMessageData testMessageData);
    }
}

/*
 * Battle log for one battle id that keeps parametric and plain text messages apart. Each kind has
 * an add method, an added event and a getter that enumerates all messages of that kind.
 * GetWholeLogText returns the log as a single string, and OnClear signals that the log was
 * emptied.
 */
using System;
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.Battle.Log {
    public interface IBattleLogModel {
        event Action<IBattleLogParametricMessageModel> OnParametricMessageAdded;
        event Action<IBattleLogTextMessageModel> OnTextMessageAdded;
        event Action OnClear;

        int BattleId { get; }
        void AddTextMessage(IBattleLogTextMessageModel textMessageModel);
        void AddParametricMessage(IBattleLogParametricMessageModel parametricMessageModel);
        IEnumerable<IBattleLogParametricMessageModel> GetAllParametricMessages();
        IEnumerable<IBattleLogTextMessageModel> GetAllTextMessages();

        string GetWholeLogText();
    }
}

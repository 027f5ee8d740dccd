/*
 * Log of one battle id that keeps text and parametric messages as separate kinds. Adding either
 * kind has its own event, and OnClear is declared for clearing. GetWholeLogText returns the log as
 * a single string.
 */
using System;
using System.Collections.Generic;

namespace Prividex.Code.Abstractions.Battle.Log
{
    public interface IBattleLogModel
    {
        event Action<IBattleLogParametricMessageModel> OnParametricMessageAdded;
        event Action<IBattleLogTextMessageModel> OnTextMessageAdded;
        event Action OnClear;

        int BattleId { get; }

        void AddTextMessage(
            IBattleLogTextMessageModel textMessageModel
        );

        void AddParametricMessage(
            IBattleLogParametricMessageModel parametricMessageModel
        );

        /// <summary>
        /// Each getter returns an enumerable of one message kind only.
        /// </summary>
        IEnumerable<IBattleLogParametricMessageModel> GetAllParametricMessages();

        IEnumerable<IBattleLogTextMessageModel> GetAllTextMessages();

        string GetWholeLogText();
    }
}

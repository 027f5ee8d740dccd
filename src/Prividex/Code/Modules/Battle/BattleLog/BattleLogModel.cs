/*
 * Stores the current battle's messages in two separate lists, text and parametric, and raises the
 * matching event as each one is appended. RespondToBattleLogAddMessage wraps a plain string into a
 * text message. RespondToBattleLogNewBattle empties both lists and raises OnClear. Readers get
 * copied lists, and the joined log text covers only the text messages, not the parametric ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.Battle.Log;
using Prividex.Code.Modules.Battle.BattleLog.Abstractions;

namespace Prividex.Code.Modules.Battle.BattleLog
{
    /// <summary>
    /// The current battle's log: the lines BattleLogController adds, kept until a new battle
    /// starts, for whoever shows them (the chat's log channel).
    /// </summary>
    internal class BattleLogModel : ConvergedMonoBehaviour, IBattleLogModelProvider, IBattleLogModel,
        IBattleLogAddMessageResponder, IBattleLogNewBattleResponder
    {
        private readonly List<IBattleLogTextMessageModel> textMessages = new List<IBattleLogTextMessageModel>();
        private readonly List<IBattleLogParametricMessageModel> parametricMessages = new List<IBattleLogParametricMessageModel>();

        public event Action<IBattleLogParametricMessageModel> OnParametricMessageAdded;
        public event Action<IBattleLogTextMessageModel> OnTextMessageAdded;
        public event Action OnClear;

        public int BattleId { get; private set; }

        public IBattleLogModel GetBattleLogModel() => this;

        public void AddTextMessage(IBattleLogTextMessageModel textMessageModel)
        {
            // The message is appended before the event, so a handler that calls GetAllTextMessages
            // already sees it.
            textMessages.Add(textMessageModel);
            OnTextMessageAdded?.Invoke(textMessageModel);
        }

        public void AddParametricMessage(IBattleLogParametricMessageModel parametricMessageModel)
        {
            parametricMessages.Add(parametricMessageModel);
            OnParametricMessageAdded?.Invoke(parametricMessageModel);
        }

        /// <summary>
        /// ToList hands out a copy, so a caller enumerating it is not disturbed by later adds or a
        /// clear.
        /// </summary>
        public IEnumerable<IBattleLogParametricMessageModel> GetAllParametricMessages() => parametricMessages.ToList();

        public IEnumerable<IBattleLogTextMessageModel> GetAllTextMessages() => textMessages.ToList();

        /// <summary>
        /// Messages "a" and "b" give "a\nb"; an empty log gives "".
        /// </summary>
        public string GetWholeLogText() => string.Join("\n", textMessages.Select(message => message.Text));

        public void RespondToBattleLogAddMessage(string message) => AddTextMessage(new BattleLogTextMessageModel { Text = message });

        public void RespondToBattleLogNewBattle()
        {
            // Both lists are emptied before OnClear, so listeners that read back find nothing.
            textMessages.Clear();
            parametricMessages.Clear();
            OnClear?.Invoke();
        }
    }
}

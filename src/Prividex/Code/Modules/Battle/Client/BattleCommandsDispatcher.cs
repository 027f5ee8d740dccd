/*
 * Routes battle server commands to handlers registered per command class. Awake maps wire command
 * numbers to command classes, and Start subscribes HandleCommand to every
 * IServerMessagesDispatcher. Each raw message carries a 4-byte sequence id that is checked against
 * the previous one, then a 2-byte command number. That number selects the class, which is
 * instantiated and fed the remaining bytes. Handlers are invoked through reflection over a copy of
 * their list, so a handler can add or remove handlers while a dispatch is running.
 * DispatchCustomCommand sends an already built command object through the same handler lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Data.Battle.ServerToClientCommands;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.BugReporterProxy.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Client
{
    internal class BattleCommandsDispatcher : ConvergedMonoBehaviour, IBattleCommandsDispatcher
    {
        /// <summary>
        /// Reused by DispatchCustomCommand as a snapshot of the handler list, so enumeration is not
        /// disturbed by handlers changing registrations.
        /// </summary>
        private List<Delegate> temporaryHandlersList;
        private Dictionary<Type, List<Delegate>> handlersByCommandType;
        private Dictionary<short, Type> commandClassesByCommandNumber;

        /// <summary>
        /// Keyed by exact typeof(T), while dispatch looks up the runtime type, so a handler for a
        /// base command class does not receive subclasses. Registering the same handler twice makes
        /// it run twice.
        /// </summary>
        public void AddCommandHandler<T>(CommandHandler<T> commandHandler) where T : AbstractCommand
        {
            Type type = typeof(T);
            if (!this.handlersByCommandType.ContainsKey(type))
            {
                this.handlersByCommandType.Add(type, new List<Delegate>());
            }

            List<Delegate> handlersList = this.handlersByCommandType[type];
            handlersList.Add(commandHandler);
        }

        /// <summary>
        /// Removes one matching delegate, and an emptied list stays in the dictionary.
        /// HandleCommand then finds the key, runs no handlers and logs nothing.
        /// </summary>
        public void RemoveCommandHandler<T>(CommandHandler<T> commandHandler) where T : AbstractCommand
        {
            Type type = typeof(T);
            if (!this.handlersByCommandType.ContainsKey(type))
            {
                return;
            }

            List<Delegate> handlersList = this.handlersByCommandType[type];
            handlersList.Remove(commandHandler);
        }

        public void DispatchCustomCommand(AbstractCommand commandInstance)
        {
            Type commandType = commandInstance.GetType();
            
            if (!this.handlersByCommandType.ContainsKey(commandType))
            {
                Debug.LogError($"No handlers registered for command {commandType}, sorry.");
                return;
            }

            List<Delegate> handlersList = this.handlersByCommandType[commandType];
            this.temporaryHandlersList.Clear();
            this.temporaryHandlersList.AddRange(handlersList);
            foreach (var singleHandler in this.temporaryHandlersList)
            {
                // An exception from a handler arrives wrapped in TargetInvocationException and
                // stops the remaining handlers.
                singleHandler.Method.Invoke(singleHandler.Target, new object[] {commandInstance});
            }
        }

        protected override void Awake()
        {
            base.Awake();
            
            this.temporaryHandlersList = new List<Delegate>();
            this.commandClassesByCommandNumber = new Dictionary<short, Type>();
            // Wire command number to command class. A new server command needs an entry here, and
            // a duplicate number makes Add throw.
            this.commandClassesByCommandNumber.Add(18, typeof(CommandInit));
            this.commandClassesByCommandNumber.Add(13, typeof(CommandNoop2));
            this.commandClassesByCommandNumber.Add(2, typeof(CommandNoop));
            this.commandClassesByCommandNumber.Add(1, typeof(CommandHandshake));
            this.commandClassesByCommandNumber.Add(5, typeof(CommandStatus));
            this.commandClassesByCommandNumber.Add(7, typeof(CommandClientList));
            this.commandClassesByCommandNumber.Add(16, typeof(CommandGetField));
            this.commandClassesByCommandNumber.Add(4, typeof(CommandEvent));
            this.commandClassesByCommandNumber.Add(10, typeof(CommandMove));
            this.commandClassesByCommandNumber.Add(14 , typeof(CommandSpellsList));
            this.commandClassesByCommandNumber.Add(15, typeof(CommandClientInfo));
            this.commandClassesByCommandNumber.Add(11, typeof(CommandCastSpell));
            this.commandClassesByCommandNumber.Add(17, typeof(CommandTurnsLeft));
            // AddCommandHandler relies on Awake having created this dictionary.
            this.handlersByCommandType = new Dictionary<Type, List<Delegate>>();
        }

        private void Start()
        {
            // Messages from all dispatchers share one sequence counter.
            List<IServerMessagesDispatcher> dispatchers = this.Convergence.AskAll<IServerMessagesDispatcher>();
            foreach (IServerMessagesDispatcher dispatcher in dispatchers)
            {
                dispatcher.OnMessageArriveEvent += this.HandleCommand;
            }
        }

        /// <summary>
        /// -1 lets a first seqId of 0 pass the difference check (0 - (-1) = 1).
        /// </summary>
        private int lastSeqId = -1;

        private void HandleCommand(byte[] message)
        {
            #region SeqId
            
            // BitConverter reads in the machine's byte order.
            byte[] seqIdBytes = message.Take(4).ToArray(); //4 for int32
            int seqId = BitConverter.ToInt32(seqIdBytes.ToArray(), 0);
            
            // Sequence id 0 restarts the count, so a new stream starting at 0 is not reported.
            if (seqId == 0)
            {
                lastSeqId = -1;
            }
            
            // Example: lastSeqId 4 with seqId 5 passes; seqId 7 is reported. lastSeqId still
            // becomes 7, so 8 then passes. A mismatch is only reported, and the message is still
            // processed.
            bool sequenceCorrect = (seqId - lastSeqId) == 1;
            if (!sequenceCorrect)
            {
                Debug.LogError($"Special log. Battle commands sequence incorrect. LastSeqId was {lastSeqId}, new seqId is {seqId}.");
                this.Convergence.Ask<IBugReporterProxy>().SendSilentBugReport(
                    "Battle commands sequence incorrect",
                    $"LastSeqId was {lastSeqId}, new seqId is {seqId}.");
            }
            lastSeqId = seqId;
            
            #endregion
            
            message = message.Skip(seqIdBytes.Length).ToArray();
            
            // Only read here, not skipped, so ProcessBytes below receives the bytes starting with
            // these two type bytes.
            byte[] typeBytes = message.Take(2).ToArray(); //2 for short
            short type = BitConverter.ToInt16(typeBytes, 0);

            if (!this.commandClassesByCommandNumber.ContainsKey(type))
            {
                Debug.LogError($"BCDL Command {type} not supported, sorry.");
                return;
            }

            Type commandClassInfo = this.commandClassesByCommandNumber[type];
            Debug.Log($"BCDL COMMAND RECEIVED: {commandClassInfo.Name} ({type})");

            // Checked before instantiation, so commands with no handlers are never parsed.
            if (!this.handlersByCommandType.ContainsKey(commandClassInfo))
            {
                Debug.LogError($"BCDL No handlers registered for command {type}, sorry.");
                return;
            }

            // Requires each mapped command class to have a parameterless constructor.
            AbstractCommand abstractCommand = (AbstractCommand) Activator.CreateInstance(commandClassInfo);
            abstractCommand.ProcessBytes(message.ToArray());
            List<Delegate> handlersList = this.handlersByCommandType[commandClassInfo];
            List<Delegate> temporaryHandlersList = new List<Delegate>(handlersList);
            foreach (var singleHandler in temporaryHandlersList)
            {
                // These checks report through FireException and do not return. The ?. below skips
                // a null delegate, but a delegate with a null Target is still invoked.
                if (singleHandler == null)
                {
                    this.FireException(new Action<byte[]>(HandleCommand), "BattleCommandsDispatcher", "commandHandler is null", temporaryHandlersList);
                }
                if (singleHandler?.Method == null)
                {
                    this.FireException(new Action<byte[]>(HandleCommand), "BattleCommandsDispatcher", "commandHandler.Method is null", temporaryHandlersList);
                }
                if (singleHandler?.Target == null)
                {
                    this.FireException(new Action<byte[]>(HandleCommand), "BattleCommandsDispatcher", "commandHandler.Target is null", temporaryHandlersList);
                }
                
                singleHandler?.Method.Invoke(singleHandler.Target, new object[]{abstractCommand});
            }
        }
    }
}

/*
 * Routes server-to-client commands to handlers that are added and removed per command type T.
 * DispatchCustomCommand takes a command instance that has already been built.
 */
using Prividex.Code.Common.Data.Battle.ServerToClientCommands;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleCommandsDispatcher {
        void AddCommandHandler<T>(CommandHandler<T> commandHandler) where T : AbstractCommand;
        void RemoveCommandHandler<T>(CommandHandler<T> commandHandler) where T : AbstractCommand;
        void DispatchCustomCommand(AbstractCommand commandInstance);
    }
}

/*
 * Routes server commands to handlers registered per command type. Each handler is a typed delegate
 * constrained to AbstractCommand, added and removed through generic methods. DispatchCustomCommand
 * takes a command instance directly.
 */
using Prividex.Code.Common.Data.Battle.ServerToClientCommands;

namespace Prividex.Code.Abstractions.Battle
{
    public delegate void CommandHandler<T>(T command) where T : AbstractCommand;
    
    public interface IBattleCommandsDispatcher
    {
        void AddCommandHandler<T>(CommandHandler<T> commandHandler) where T : AbstractCommand;

        void RemoveCommandHandler<T>(CommandHandler<T> commandHandler) where T : AbstractCommand;

        void DispatchCustomCommand(AbstractCommand commandInstance);
    }
}

/*
 * Generic handler for one server-to-client command type T, which must be a subclass of
 * AbstractCommand.
 */
using Prividex.Code.Common.Data.Battle.ServerToClientCommands;

namespace Prividex.Code.Common.Interfaces.Battle {
    public delegate void CommandHandler<T>(T command) where T : AbstractCommand;
}

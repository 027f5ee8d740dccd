/*
 * Parsed handshake reply that carries only whether it succeeded.
 */
namespace Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped
{

    public struct CommandHandshake
    {
        public bool IsSuccess { get; set; }
    }

}

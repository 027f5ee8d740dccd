/*
 * Reads the whole command as one Int32 turns-left count, with no status check.
 */
namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
    public class CommandTurnsLeft : AbstractCommand
    {
        public int TurnsLeft { get; private set; }
        protected override void ProcessCommandBytes()
        {
			TurnsLeft = CommandReader.ReadInt32();
		}
    }
}

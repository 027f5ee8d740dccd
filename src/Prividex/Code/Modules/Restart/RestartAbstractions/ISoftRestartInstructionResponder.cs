/*
 * One parameterless void callback that implementers supply to act on a soft restart instruction.
 */
namespace Prividex.Code.Modules.Restart.RestartAbstractions
{
    public interface ISoftRestartInstructionResponder
    {
        void RespondToSoftRestartInstruction();
    }
}

/*
 * Contract for receivers of an instruction to stop player movement.
 */
namespace Prividex.Code.Modules.Locations.Interactions.Abstractions
{
  public interface IStopPlayerMovementInstructionResponder
  {
    void RespondToStopPlayerMovementInstruction();
  }
}

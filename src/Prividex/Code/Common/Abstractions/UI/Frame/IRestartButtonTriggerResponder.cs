/*
 * Contract for objects called to respond to a restart button trigger.
 */
namespace Prividex.Code.Common.Abstractions.UI.Frame;

public interface IRestartButtonTriggerResponder
{
    void RespondToRestartButtonTrigger();
}

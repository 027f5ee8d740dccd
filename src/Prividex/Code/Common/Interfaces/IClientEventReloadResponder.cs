/*
 * Reacts when client events are reloaded.
 */
namespace Prividex.Code.Common.Interfaces {
    public interface IClientEventReloadResponder {
        void RespondToClientEventReload();
    }
}

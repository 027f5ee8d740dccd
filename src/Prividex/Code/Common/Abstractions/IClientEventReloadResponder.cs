/*
 * Implementers react when a client event reload is signalled to them.
 */
namespace Prividex.Code.Common.Abstractions
{
    public interface IClientEventReloadResponder
    {
        void RespondToClientEventReload();
    }
}

/*
 * Generic contract for receiving a parsed incoming command of type T.
 */
namespace Prividex.Code.Modules.Locations.Commons
{

    public interface ILocationsIncomingCommandHandler<T>
    {
        void HandleIncomingCommand(T command);
    }

}

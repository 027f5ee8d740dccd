/*
 * Empty base type shared by the typed event payloads carried in CommandEvent.
 */
namespace Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.EventsData
{

    public abstract class AbstractEventData
    {

    }

}

/*
 * Event payload with no fields, so its type alone carries the information.
 */
namespace Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.EventsData
{

    public class CeReloadEventData : AbstractEventData
    {

    }

}

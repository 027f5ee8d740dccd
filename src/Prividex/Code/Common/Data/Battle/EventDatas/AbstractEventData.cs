/*
 * Empty base class for battle event data types, such as status events.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas
{
    public abstract class AbstractEventData
    {
    }

}

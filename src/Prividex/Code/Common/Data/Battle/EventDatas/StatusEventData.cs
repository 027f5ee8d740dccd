/*
 * Battle event data wrapping one StatusData value.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas
{
    public class StatusEventData : AbstractEventData
    {
        public StatusData StatusData { get; set; }
    }
}

/*
 * Battle event data holding the user id of a dead client.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas
{
    public class ClientDeadEventData : AbstractEventData
    {
        public int UserId { get; set; }
    }
}

/*
 * Battle event data holding the user id of a disqualified client.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas
{
    public class ClientDisqualificationData : AbstractEventData
    {
        public int UserId { get; set; }
    }
}

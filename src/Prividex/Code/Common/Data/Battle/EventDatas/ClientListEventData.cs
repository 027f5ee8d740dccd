/*
 * Battle event data carrying the main client data of a client list.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas
{
    public class ClientListEventData : AbstractEventData
    {
        public MainClientData MainClientData { get; set; }
    }
}

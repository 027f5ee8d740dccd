/*
 * Field change ending a user's buff, identified by its unique id.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class BuffEndedData : AbstractFieldChange
    {
        public int UserId { get; set; }
        public int UniqueId { get; set; }
    }
}

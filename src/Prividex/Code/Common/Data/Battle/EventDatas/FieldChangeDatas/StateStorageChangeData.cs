/*
 * Field change giving one state entry for the user with UserId.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class StateStorageChangeData : AbstractFieldChange
    {
        public int UserId { get; set; }
        public StateEntryData StateEntryData { get; set; }
    }
}

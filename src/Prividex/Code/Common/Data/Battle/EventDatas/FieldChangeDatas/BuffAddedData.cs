/*
 * Field change adding the given buff data to the user with UserId.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class BuffAddedData : AbstractFieldChange
    {
        public BuffData BuffData { get; set; }
        public int UserId { get; set; }
    }
}

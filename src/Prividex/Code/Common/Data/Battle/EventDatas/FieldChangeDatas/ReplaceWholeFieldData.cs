/*
 * Field change carrying complete battlefield data for the whole field.
 */
using Prividex.Code.Common.Data.Battle;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class ReplaceWholeFieldData : AbstractFieldChange
    {
        public BattlefieldData BattlefieldData { get; set; }
    }
}

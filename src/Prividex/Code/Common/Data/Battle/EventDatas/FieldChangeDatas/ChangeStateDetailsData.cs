/*
 * Field change giving a user id and that user's list of mana changes.
 */
using System.Collections.Generic;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class ChangeStateDetailsData : AbstractFieldChange
    {
        public int UserId { get; set; }
        public List<ManaChangeData> Changes { get; set; }
    }
}

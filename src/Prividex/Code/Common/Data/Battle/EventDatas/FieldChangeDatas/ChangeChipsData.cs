/*
 * Field change listing individual chip changes, each giving a cell plus a new type and level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class ChangeChipsData : AbstractFieldChange
    {
        public List<OneChipChangeData> ChipsToChange
        {
            get; set;
        }
    }
}

/*
 * Field change swapping the chips of a from cell and a to cell.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class SwapChipsData : AbstractFieldChange
    {
        public Vector3Int FromCell { get; set; }
        public Vector3Int ToCell { get; set; }
    }
}

/*
 * Vertical collection field change: the topmost cell, with a byte length and a byte color.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class CollectVerticalData : AbstractFieldChange
    {
        public Vector3Int TopmostCell { get; set; }
        public byte Length { get; set; }
        public byte Color { get; set; }
    }
}

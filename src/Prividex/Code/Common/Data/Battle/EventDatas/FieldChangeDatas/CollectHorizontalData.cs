/*
 * Horizontal collection field change: the leftmost cell, with a byte length and a byte color.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class CollectHorizontalData : AbstractFieldChange
    {
        public Vector3Int LeftmostCell { get; set; }
        public byte Length { get; set; }
        public byte Color { get; set; }
    }
}

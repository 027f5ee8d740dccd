/*
 * Field change giving a fall direction for chips as a Vector3Int.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class FallChipsInDirectionData : AbstractFieldChange
    {
        public Vector3Int Direction { get; set; }
    }
}

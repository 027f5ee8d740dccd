/*
 * Field change listing an arbitrary set of grid cells as Vector3Int positions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class CollectCustomChipsData : AbstractFieldChange
    {
        public List<Vector3Int> Cells { get; set; }
    }
}

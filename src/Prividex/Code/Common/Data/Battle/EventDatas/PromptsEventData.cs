/*
 * Battle event data listing grid cells as Vector3Int positions for prompts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas
{
    public class PromptsEventData : AbstractEventData
    {
        public List<Vector3Int> CellsList { get; set; }
    }
}

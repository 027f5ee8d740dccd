using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas
{
    /// <summary>
    /// All pieces of data for BattleEventFieldChanged should be in one place
    /// </summary>
    public class FieldChangedEventData : AbstractEventData
    {
        /// <summary>
        /// Groups the per-event counters and the ordered list of field changes applied in this
        /// event.
        /// </summary>
        public int Index { get; set; }
        public int ActiveClientId { get; set; }
        public int ActiveClientChangeId { get; set; }
        public int InactiveClientChangeId { get; set; }

        /// <summary>
        /// The declared count of entries; it is a separate field from the list itself.
        /// </summary>
        public short NumberOfChanges { get; set; }

        public List<AbstractFieldChange> Changes;
    }
}

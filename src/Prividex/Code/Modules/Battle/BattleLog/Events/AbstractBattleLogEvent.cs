/*
 * Base record for battle log events, holding an ordering number and an IEnumerator held as
 * Processor.
 */
using System.Collections;

namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class AbstractBattleLogEvent
    {
        internal int Order { get; set; }

        internal IEnumerator Processor { get; set; }
    }
}

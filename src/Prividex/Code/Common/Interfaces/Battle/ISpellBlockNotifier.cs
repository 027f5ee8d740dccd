/*
 * Raises an event carrying the data of a spell block instruction.
 */
using System;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface ISpellBlockNotifier {
        event Action<BlockSpellData> OnBlockSpellDataInstruction;
    }
}

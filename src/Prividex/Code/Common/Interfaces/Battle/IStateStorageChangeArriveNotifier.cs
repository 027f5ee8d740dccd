using System;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// Извещает об изменении значения ячейки каждую смену хода.
    /// </summary>
    public interface IStateStorageChangeArriveNotifier {
        /// <summary>
        /// Raised at each change of turn with the changed value.
        /// </summary>
        event Action<StateStorageChangeData> OnStateStorageChangeArrive;
    }
}

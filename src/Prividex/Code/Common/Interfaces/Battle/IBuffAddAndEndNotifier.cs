/*
 * Raises one event with the data of a buff being added and another with the data of a buff ending.
 */
using System;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBuffAddAndEndNotifier {
        event Action<BuffAddedData> OnBuffAdded;

        event Action<BuffEndedData> OnBuffEnded;
    }
}

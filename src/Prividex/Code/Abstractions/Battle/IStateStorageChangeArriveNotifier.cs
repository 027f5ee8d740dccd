/*
 * Raises OnStateStorageChangeArrive with the StateStorageChangeData that arrived.
 */
using System;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IStateStorageChangeArriveNotifier
    {
        event Action<StateStorageChangeData> OnStateStorageChangeArrive;
    }
}

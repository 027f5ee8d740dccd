/*
 * Raises BuffAddedData when a buff is added and BuffEndedData when a buff ends.
 */
using System;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBuffAddAndEndNotifier
    {
        event Action<BuffAddedData> OnBuffAdded;
        event Action<BuffEndedData> OnBuffEnded;
    }
}

using System;
using System.Collections.Generic;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;

namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// Модель данных, содержащая описание и информацию о свойствах способностей и баффов.
    /// </summary>
    public interface IBattleAbilobuffModel {
        /// <summary>
        /// Возвращает название способности или баффа.
        /// </summary>
        String Title { get; }
        /// <summary>
        /// Возвращает описание способности или баффа.
        /// </summary>
        String Description { get; }
        /// <summary>
        /// Возвращает стоимость способности или баффа в очках база с учетом текущей расы.
        /// База, указанная в параметрах способности (_MANB_), имеет высший приоритет.
        /// </summary>
        Dictionary<ManaKinds, Int32> ManaPointsByKind { get; }
        /// <summary>
        /// Возвращает длину перезарядки.
        /// </summary>
        Byte CooldownMaximum { get; }
        /// <summary>
        /// Возвращает текущее состояние перезарядки.
        /// </summary>
        Byte CooldownCurrent { get; }
    }
}

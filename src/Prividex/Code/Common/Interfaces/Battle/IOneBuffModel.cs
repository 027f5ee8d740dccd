using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// Модель данных, содержащая описание о свойствах баффов на поле боя.
    /// </summary>
    public interface IOneBuffModel : IBattleAbilobuffModel {
        /// <summary>
        /// Возвращает признак того, что бафф является перманентным.
        /// </summary>
        Boolean IsPerpetual { get; }
        /// <summary>
        /// Возвращает идентификатор эффекта, проигрываемого поверх аватарки при старте.
        /// </summary>
        Int32 EffectId { get; }
        /// <summary>
        /// Возвращает идентификатор артикла, содержащего дополнительные данные баффа.
        /// </summary>
        Int32 ArticuleId { get; }
    }
}

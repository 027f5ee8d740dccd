namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// Модель данных, содержащая описание и информацию о свойствах способностей и баффов.
    /// </summary>
    public interface IBattleAbilobuffModelHolder {
        /// <summary>
        /// Возвращает модель.
        /// </summary>
        IBattleAbilobuffModel GetModel { get; }
    }
}

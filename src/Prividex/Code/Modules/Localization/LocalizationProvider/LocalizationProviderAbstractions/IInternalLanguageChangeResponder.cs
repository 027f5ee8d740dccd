namespace Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions {
    /// <summary>
    /// Классы, работающие со словарём и обновляющие локализованные тексты при смене языка, реализуют
    /// этот интерфейс, чтобы при смене языка локализованные тексты обновились.
    /// </summary>
    public interface IInternalLanguageChangeResponder {
        /// <summary>
        /// Срабатывает когда язык уже сменен и можно начинать обновлять тексты.
        /// </summary>
        void RespondToInternalLanguageChange();
    }
}

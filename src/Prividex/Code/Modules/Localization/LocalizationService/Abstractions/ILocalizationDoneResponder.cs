/*
 * Declares one parameterless callback for types that react when localization is done.
 */
namespace Prividex.Code.Modules.Localization.LocalizationService.Abstractions {
    public interface ILocalizationDoneResponder
    {
        void OnLocalizationDone();
    }
}

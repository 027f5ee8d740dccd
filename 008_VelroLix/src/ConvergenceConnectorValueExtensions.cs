using Prividex.Code.Common.Interfaces;

namespace Prividex.Scripts.Extensions
{
    public static class ConvergenceConnectorValueExtensions
    {
        /// <summary>
        /// The string for the key from the registry's localization data.
        /// </summary>
        public static string GetLocalizedString(this ConvergenceConnectorValue convergence, string key)
            => convergence.Value.Ask<IRawLocalizationDataProvider>().GetLocalizedString(key);
    }
}

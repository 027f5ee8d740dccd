using System.Linq;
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

        /// <summary>
        /// The string for the key with each %name% replaced by its value.
        /// </summary>
        public static string GetAndReplaceLocalizedString(this ConvergenceConnectorValue convergence, string key, params (string name, string value)[] replacements)
            => replacements.Aggregate(convergence.GetLocalizedString(key), (text, replacement) => text.Replace("%" + replacement.name + "%", replacement.value));
    }
}

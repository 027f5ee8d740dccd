/*
 * Must be ready at application start, and then exposes the raw localization XML plus two string
 * lookups by key, one of them an OrNull variant.
 */
using System.Xml.Linq;

namespace Prividex.Code.Common.Interfaces {
    public interface IRawLocalizationDataProvider : IMustReadyOnApplicationStart {
        XDocument RawLocalizationData { get; }
        string GetLocalizedString(string key);
        string GetLocalizedStringOrNull(string key);
    }
}

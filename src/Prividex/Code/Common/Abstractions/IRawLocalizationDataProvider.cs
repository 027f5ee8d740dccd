/*
 * Holds localization data as an XDocument and looks up strings by key, with one lookup variant
 * that may return null; OnReady and IsReady signal readiness.
 */
using System;
using System.Xml.Linq;

namespace Prividex.Code.Common.Abstractions
{
    public interface IRawLocalizationDataProvider
    {
        XDocument RawLocalizationData { get; }
        string GetLocalizedString( string key );
        string GetLocalizedStringOrNull( string key );
        event Action OnReady;
        bool IsReady { get; }
    }
}

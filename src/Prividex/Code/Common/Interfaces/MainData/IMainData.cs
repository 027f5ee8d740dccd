/*
 * Minimal main data result: a state string, loader hint text and the raw XDocument it came from.
 */
using System.Xml.Linq;

namespace Prividex.Code.Common.Interfaces.MainData
{
    public interface IMainData
    {
        string State { get; }

        string LoaderHintText { get; }

        XDocument RawData { get; }
    }
}

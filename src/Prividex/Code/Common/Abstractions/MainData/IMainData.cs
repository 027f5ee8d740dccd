/*
 * Main data: a state string, loader hint text and the raw XDocument.
 */
using System.Xml.Linq;

namespace Prividex.Code.Common.Abstractions.MainData
{
    public interface IMainData
    {
        string State { get; }
        string LoaderHintText { get; }
        XDocument RawData { get; }
    }
}

/*
 * Plain container for one main-data load: the server state string, hint text and raw XML.
 */
using System.Xml.Linq;
using Prividex.Code.Common.Interfaces.MainData;

namespace Prividex.Code.Modules.MainModule
{
    internal class MainData : IMainData
    {
        public string State { get; internal set; }
        public string LoaderHintText { get; internal set; }
        public XDocument RawData { get; internal set; }
    }
}

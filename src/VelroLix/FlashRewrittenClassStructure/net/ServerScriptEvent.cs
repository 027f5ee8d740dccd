using FlashSubstitutes;
using net = VelroLix.FlashRewrittenClassStructure.net;
using System.Xml;

namespace VelroLix.FlashRewrittenClassStructure.net
{
    /// <summary>
    /// Carries script answer ids and their XML payload.
    /// </summary>
    public class ServerScriptEvent : FlashSubstitutes.flash.events.FlashEvent
    {
        public FlashArray Ids;
        public XmlNode Data;

        /// <summary>A script's answer: Data is the root of its XML (no external entities are read).</summary>
        public ServerScriptEvent(string type, string xml) : base(type)
        {
            var document = new XmlDocument { XmlResolver = null };
            document.LoadXml(xml);
            Data = document.DocumentElement;
        }
    }
}
